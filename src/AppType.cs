/// <summary>
/// Lists two app variant values, each pairing a store name with a platform and edition label.
/// </summary>
public enum AppType
{
	GooglePlay_iOsFree,
	Amazon_iOsFull
}
