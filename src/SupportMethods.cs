using LitJson;

public static class SupportMethods
{
	/// <summary>
	/// Copies a catalogue model through LitJson, the same mapper that loaded it, so the copy shares
	/// no arrays with the source and stat calculations can change it freely.
	/// </summary>
	public static T DeepClone<T>(T source)
	{
		return JsonMapper.ToObject<T>(JsonMapper.ToJson(source));
	}
}
