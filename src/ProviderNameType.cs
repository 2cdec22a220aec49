namespace ConsoleApplication1.model
{
    /// <summary>
    /// Tipo e nome de um CSP (Cryptographic Service Provider) instalado.
    /// </summary>
    class ProviderNameType
    {
        public ProviderNameType(int type, string name)
        {
            Type = type;
            Name = name;
        }

        public int Type { get; private set; }

        public string Name { get; private set; }
    }
}
