/// <summary>
/// Source of loaded assets by path; reusable ones come from a pool.
/// </summary>
public interface IStorageProvider<T>
{
	T Load(string path, bool isReusable);
}
