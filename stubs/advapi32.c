/* Stand-in for advapi32.dll's CryptEnumProviders (Windows CryptoAPI), which Mono does not have; it
 * is not the CryptoAPI. Built as libadvapi32.so beside ConsoleApplication1.exe, where Mono finds it
 * for Assinatura's [DllImport("advapi32.dll")]. It lists one provider, type 1 (PROV_RSA_FULL), that
 * stands for the token's CSP; on Mono, RSACryptoServiceProvider then serves its own key containers
 * for any provider name and type. */
#include <string.h>

#define PROV_RSA_FULL 1

static const char *const NOME = "Stand-in CSP do token";

/* index, reserved, flags, &type, name buffer (or null: only the length), &length in bytes with
 * the ending zero; false once the index passes the last provider */
int CryptEnumProviders(int indice, int reservado, int flags, int *tipo, char *nome, int *tamanho)
{
    int necessario = (int) strlen(NOME) + 1;
    if (indice != 0) return 0;
    if (nome != NULL)
    {
        if (*tamanho < necessario) return 0;
        memcpy(nome, NOME, necessario);
    }
    *tipo = PROV_RSA_FULL;
    *tamanho = necessario;
    return 1;
}
