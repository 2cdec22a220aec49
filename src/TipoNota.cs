namespace ConsoleApplication1
{
    /// <summary>
    /// Cidade cujo servico de NFS-e e usado; gravado no ini pelo nome (chave tipoNota).
    /// </summary>
    enum TipoNota
    {
        BH,
        SP,
        RJ,
        Campinas,
        MOC,
        NL
    }
}
