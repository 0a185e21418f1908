// Stand-in for the missing SyvonixVistaCmn library.
namespace SyvonixVistaCmn.Security.Cryptography
{
    public class CryptographyEngine
    {
    }
}
