/// <summary>
/// Eight loading modes with Default as zero; SelectCar and Title use LoadingCacheStreamFadeAsync.
/// </summary>
public enum LoadType
{
	Default,

	FadeAsync,

	StreamAsync,

	StreamFadeAsync,

	LoadingFadeAsync,

	LoadingStreamFadeAsync,

	LoadingCacheStreamFadeAsync,

	LoadingCacheStreamFadeInAsync
}
