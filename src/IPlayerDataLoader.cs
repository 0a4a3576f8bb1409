public interface IPlayerDataLoader
{
    int GetInt(string key);
    void SetInt(string key, int value);
    string GetString(string key);
    void SetString(string key, string value);
    bool HasKey(string key);
    int[] GetIntArray(string key);
    void SetIntArray(string key, int[] data);
}
