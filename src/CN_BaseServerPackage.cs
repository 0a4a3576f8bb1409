using System.Text.Json;

/// <summary>
/// A reply of the server: the id of the package it answers and its data fields.
/// </summary>
public class CN_BaseServerPackage {

	string _Id;
	JsonElement _Data;

	public CN_BaseServerPackage(string json) {
		JsonElement root = JsonDocument.Parse(json).RootElement;
		_Id = root.GetProperty("id").GetString();
		_Data = root.GetProperty("data");
	}

	public string Id {
		get {
			return _Id;
		}
	}

	public T GetDataField<T>(string name) {
		JsonElement field;
		if (!_Data.TryGetProperty(name, out field)) {
			return default(T);
		}
		return JsonSerializer.Deserialize<T>(field.GetRawText());
	}
}
