using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Claunia.PropertyList;

/// <summary>
/// A property list (plist) of typed values. A key with '/' reaches into nested dictionaries, e.g.
/// "Newsfeed/CloseButtonDelay"; setting such a key creates the dictionaries on the way.
/// </summary>
public class GameEnginePropertyList
{
    private NSDictionary root = new NSDictionary();

    private NSObject Get(string key)
    {
        string[] names = key.Split('/');
        NSDictionary dictionary = root;
        for (int i = 0; i < names.Length - 1 && dictionary != null; i++)
        {
            dictionary = dictionary.ObjectForKey(names[i]) as NSDictionary;
        }
        return dictionary == null ? null : dictionary.ObjectForKey(names[names.Length - 1]);
    }

    private void Set(string key, NSObject value)
    {
        string[] names = key.Split('/');
        NSDictionary dictionary = root;
        for (int i = 0; i < names.Length - 1; i++)
        {
            NSDictionary child = dictionary.ObjectForKey(names[i]) as NSDictionary;
            if (child == null)
            {
                child = new NSDictionary();
                dictionary[names[i]] = child;
            }
            dictionary = child;
        }
        dictionary[names[names.Length - 1]] = value;
    }

    public int getInt(string key, int defaultValue)
    {
        NSNumber number = Get(key) as NSNumber;
        return number == null ? defaultValue : number.ToInt();
    }

    public void setInt(string key, int value)
    {
        Set(key, new NSNumber(value));
    }

    public int addInt(string key, int delta)
    {
        int value = getInt(key, 0) + delta;
        setInt(key, value);
        return value;
    }

    public bool getBool(string key, bool defaultValue)
    {
        NSNumber number = Get(key) as NSNumber;
        return number == null ? defaultValue : number.ToBool();
    }

    public void setBool(string key, bool value)
    {
        Set(key, new NSNumber(value));
    }

    public float getFloat(string key, float defaultValue)
    {
        NSNumber number = Get(key) as NSNumber;
        return number == null ? defaultValue : number.floatValue();
    }

    public void setFloat(string key, float value)
    {
        Set(key, new NSNumber(value));
    }

    public string getString(string key, string defaultValue)
    {
        NSString text = Get(key) as NSString;
        return text == null ? defaultValue : text.Content;
    }

    public void setString(string key, string value)
    {
        Set(key, new NSString(value));
    }

    public DateTime getDate(string key, DateTime defaultValue)
    {
        NSDate date = Get(key) as NSDate;
        return date == null ? defaultValue : date.Date;
    }

    public void setDate(string key, DateTime value)
    {
        Set(key, new NSDate(value));
    }

    /// <summary>
    /// Replaces the list with the one in the text; false (and the list unchanged) when the text is
    /// not a plist dictionary.
    /// </summary>
    public bool LoadFromString(string text)
    {
        return Load(Encoding.UTF8.GetBytes(text), null);
    }

    /// <summary>
    /// Replaces the list with the file's; false (and the list unchanged) when the path is null, the
    /// file is missing, or it does not read as a plist with this key (an empty key reads a plain
    /// file).
    /// </summary>
    public bool LoadFromFile(string path, string encryptionKey)
    {
        if (path == null || !File.Exists(path))
        {
            return false;
        }
        return Load(File.ReadAllBytes(path), encryptionKey);
    }

    /// <summary>
    /// Writes the list as an XML plist; a non-empty key encrypts the file (AES with a key derived
    /// from the key string, random IV at the start of the file).
    /// </summary>
    public void SaveToFile(string path, string encryptionKey)
    {
        byte[] data = Encoding.UTF8.GetBytes(root.ToXmlPropertyList());
        if (!string.IsNullOrEmpty(encryptionKey))
        {
            using (Aes aes = CreateAes(encryptionKey))
            {
                byte[] encrypted = aes.EncryptCbc(data, aes.IV);
                data = new byte[aes.IV.Length + encrypted.Length];
                aes.IV.CopyTo(data, 0);
                encrypted.CopyTo(data, aes.IV.Length);
            }
        }
        File.WriteAllBytes(path, data);
    }

    private bool Load(byte[] data, string encryptionKey)
    {
        try
        {
            if (!string.IsNullOrEmpty(encryptionKey))
            {
                using (Aes aes = CreateAes(encryptionKey))
                {
                    int ivLength = aes.BlockSize / 8;
                    data = aes.DecryptCbc(new ReadOnlySpan<byte>(data, ivLength, data.Length - ivLength), new ReadOnlySpan<byte>(data, 0, ivLength));
                }
            }
            NSDictionary dictionary = PropertyListParser.Parse(data) as NSDictionary;
            if (dictionary == null)
            {
                return false;
            }
            root = dictionary;
            return true;
        }
        catch (Exception)
        {
            // A wrong key, a plain file read with a key (or the other way round) and text that is
            // no plist all end up here.
            return false;
        }
    }

    private static Aes CreateAes(string encryptionKey)
    {
        Aes aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(encryptionKey));
        return aes;
    }
}
