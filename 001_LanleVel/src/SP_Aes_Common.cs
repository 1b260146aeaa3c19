// AesForm names this namespace in a using directive; nothing in it is used.
namespace SP_Aes_Common
{
}
