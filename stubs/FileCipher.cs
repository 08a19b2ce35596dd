// Stand-in for the licence file cipher. The key that decrypts a licence (.mta) file is not part of
// this source, so this stand-in refuses every file: the program always runs unlicensed.
internal sealed class FileCipher
{
    public byte[] Decrypt(byte[] data)
    {
        throw new System.Security.Cryptography.CryptographicException("The licence key is not available.");
    }
}
