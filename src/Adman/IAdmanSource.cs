namespace Adman
{
	public delegate void OnErrorDelegate(string msg);

	/// <summary>
	/// data is null when the answer holds no ad.
	/// </summary>
	public delegate void OnSuccessDelegate(AdmanData data);

	public delegate void BannerStringDelegate(string value);

	public delegate void BannerEmptyDelegate();

	public delegate void ChangeProgressDelegate(float position, float length);

	public delegate void StateChangedDelegate(AdmanState state);

	/// <summary>
	/// Where an ad comes from: Request asks for one and answers through OnSuccess or OnFail.
	/// </summary>
	public interface IAdmanSource
	{
		event OnErrorDelegate OnFail;
		event OnSuccessDelegate OnSuccess;

		void Request(AdmanId id, UserId uid, string preview);
	}
}
