/// <summary>
/// Where an asset is loaded from.
/// </summary>
public enum AssetType
{ 
	//资源文件
	Resource,

	//打包文件
	Bundle,
}
