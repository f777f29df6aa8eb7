/*
 * Encrypts a request string with the service's RSA public key so that it can be posted as a form
 * field. The receiver must cut the decoded bytes into KeySize/8-byte blocks and decrypt each one.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RaldaBex.Common.HttpManager
{
    class DataSafety
    {
        //服务端的RSA公钥
        static string publicKey = "<RSAKeyValue><Modulus>vyqxH41+VqB1zyved1GhcF/Z0OtT9CcGrs3G1Va11pQ9aO3DihwTThcn/Bec3K9MHLeJS73btZsILpgNn65bhlW/YvzEEN8vhz/ejKhnlh1JKocEUG9g9G75oCzkKiKyS04kr90oop7f503qPq1yz2AQnld94mAO4+9TP3lAqGk=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// RSA公钥加密：按117字节分段加密(1024位密钥, PKCS#1 v1.5)，拼接后base64，再URL编码以便作为表单字段提交
        /// </summary>
        public static string RSAEncrypt(string content)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKey);
                byte[] data = Encoding.UTF8.GetBytes(content);
                // PKCS#1 v1.5 padding takes 11 bytes, so a 1024-bit key carries 117 plain bytes
                // per block. For example, 300 bytes go as 117, 117 and 66, giving three 128-byte
                // cipher blocks, 384 bytes in all.
                int blockSize = rsa.KeySize / 8 - 11;
                MemoryStream cipher = new MemoryStream();
                for (int offset = 0; offset < data.Length; offset += blockSize)
                {
                    byte[] block = new byte[Math.Min(blockSize, data.Length - offset)];
                    Array.Copy(data, offset, block, 0, block.Length);
                    byte[] encrypted = rsa.Encrypt(block, false);
                    cipher.Write(encrypted, 0, encrypted.Length);
                }
                // Base64 can contain +, / and =, which EscapeDataString turns into percent codes
                // so that the form body keeps them as data.
                return Uri.EscapeDataString(Convert.ToBase64String(cipher.ToArray()));
            }
        }
    }
}
