/*
 * Builds a checksum by hashing the package name, the purchase time and a fixed salt, concatenated
 * in that order, with MD5. The 16 hash bytes are returned decoded as a UTF-8 string.
 */
using System.Text;
using DynamicTemplateMaker.Interfaces;
using System.Security.Cryptography;

[assembly: Xamarin.Forms.Dependency(typeof(DynamicTemplateMaker.Droid.Crypto_Droid))]
namespace DynamicTemplateMaker.Droid
{
    public class Crypto_Droid: ICrypto
    {
        public string CreateChecksum(string packageName, string purshaseTime)
        {
            const string salt = "salt";
            var bytes = Encoding.UTF8.GetBytes($"{packageName}{purshaseTime}{salt}");
            var hash = MD5.Create().ComputeHash(bytes);
            return Encoding.UTF8.GetString(hash);
        }
    }
}
