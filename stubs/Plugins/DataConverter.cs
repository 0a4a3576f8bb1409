// Stands in for the plug-in's data converter (SA_DataConverter): joins string arrays.
public static class SA_DataConverter {

	public static string SerializeArray(string[] array, string delimiter) {
		return string.Join(delimiter, array);
	}
}
