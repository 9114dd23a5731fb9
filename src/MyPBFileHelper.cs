/*
 * Saves and loads protobuf-net objects as files, with an option to pass them through Rijndael in
 * CBC mode with PKCS7 padding using one fixed key and IV. WritePbFile truncates and overwrites the
 * target file. ReadPbFile reads from the file system, while ReadAssetPbFile reads through
 * AndroidFileReader into memory first. A file written with encode true must be read with decode
 * true, and a plain file must be read plainly.
 */
using ProtoBuf;
using System.IO;
using System.Security.Cryptography;

public class MyPBFileHelper
{
    static byte[] key = System.Text.Encoding.ASCII.GetBytes("PLACEHOLDER_KEY1");
    static byte[] iv = System.Text.Encoding.ASCII.GetBytes("PLACEHOLDER_IV01");

    public static void WritePbFile<T>(T pb, string path, bool encode)
    {
        using (FileStream fs = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
        {
            // OpenOrCreate keeps the old bytes, so the length is cut to zero first; otherwise a
            // shorter message would leave the old tail after it.
            fs.SetLength(0);
            if (encode)
            {
                //加密
                using (RijndaelManaged rd = new RijndaelManaged())
                {
                    rd.Mode = CipherMode.CBC;//密匙模式
                    rd.Padding = PaddingMode.PKCS7;//填充方式
                    using (CryptoStream cryptoStream = new CryptoStream(fs, rd.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                    {
                        Serializer.Serialize(cryptoStream, pb);
                        // Emits the last padded block before the stream is closed.
                        cryptoStream.FlushFinalBlock();
                    }
                }
            }
            else
            {
                Serializer.Serialize(fs, pb);
            }
        }
    }



    public static T ReadPbFile<T>(string path, bool decode)
    {
        if (File.Exists(path))
        {
            using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (decode)
                {
                    //解密
                    using (RijndaelManaged rd = new RijndaelManaged())
                    {
                        rd.Mode = CipherMode.CBC;//密匙模式
                        rd.Padding = PaddingMode.PKCS7;//填充方式
                        using (CryptoStream cryptoStream = new CryptoStream(fs, rd.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                        {
                            // Returning inside the using blocks still disposes the crypto stream,
                            // the cipher and the file stream.
                            return Serializer.Deserialize<T>(cryptoStream);
                        }
                        
                    }
                }
                else
                {
                    return Serializer.Deserialize<T>(fs);
                }

            }

        }

        // Reached only when the file is absent, giving null for reference types and zero for value
        // types.
        return default(T);

    }

    public static T ReadAssetPbFile<T>(string path, bool decode)
    {
        if(AndroidFileReader.FileExist(path))
        {
            byte[] bytes = AndroidFileReader.ReadFile(path);
            using(MemoryStream ms = new MemoryStream())
            {
                ms.Write(bytes, 0, bytes.Length);
                // Writing leaves the position at the end, so it is rewound before the deserializer
                // reads.
                ms.Position = 0;
                if (decode)
                {
                    //解密
                    using (RijndaelManaged rd = new RijndaelManaged())
                    {
                        rd.Mode = CipherMode.CBC;//密匙模式
                        rd.Padding = PaddingMode.PKCS7;//填充方式
                        using (CryptoStream cryptoStream = new CryptoStream(ms, rd.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                        {
                            return Serializer.Deserialize<T>(cryptoStream);
                        }

                    }
                }
                else
                {
                    return Serializer.Deserialize<T>(ms);
                }
            }
           

        }

        return default(T);

    }
}
