/*
 * Saves and reads raw bytes or UTF-8 text as files, with an encode or decode flag that passes the
 * bytes through Encode or Decode before writing or after reading. The Asset variants read through
 * AndroidFileReader instead of the file system. A missing file gives an empty array, and so an
 * empty string from the text readers.
 */
using System.IO;
using System.Text;

public class MyStrHelper
{
	public MyStrHelper()
	{
	}

    public static void Decode(byte[] bytes) { }
    public static void Encode(byte[] bytes) { }

    public static void SaveBytesToFile(byte[] bytes,  string path, bool encode)
    {
        if(encode)
        {
            Encode(bytes);
        }

        FileStream fs = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
        // Truncates first because OpenOrCreate would otherwise keep the tail of a longer old file.
        fs.SetLength(0);
        fs.Write(bytes, 0, bytes.Length);
        fs.Close();
    }

    public static void SaveStrToFile(string str, string path, bool encode)
    {
        SaveBytesToFile(Encoding.UTF8.GetBytes(str), path, encode);
    }

    public static byte[] ReadBytes(string path, bool decode)
    {
        if (File.Exists(path))
        {
            FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // The buffer is sized from the file length, so the whole file lands in one array.
            byte[] bytes = new byte[fs.Length];
            int offset = fs.Read(bytes, 0, (int)fs.Length);
            fs.Close();
            if (decode)
            {
                Decode(bytes);
            }

            return bytes;
        }

        return new byte[0];
    }

    public static string ReadStr(string path, bool decode)
    {
        return Encoding.UTF8.GetString(ReadBytes(path, decode));
    }

    public static byte[] ReadAssetBytes(string path, bool decode)
    {
        if (AndroidFileReader.FileExist(path))
        {
            byte[] bytes = AndroidFileReader.ReadFile(path);
            if(decode)
            {
                Decode(bytes);
            }
            return bytes;
        }

        return new byte[0];
    }

    public static string ReadAssetStr(string path, bool decode)
    {
        return Encoding.UTF8.GetString(ReadAssetBytes(path, decode));
    }
}
