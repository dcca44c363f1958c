using UnityEngine;
using AnimationOrTween;

/// <summary>
/// Resource folders used when loading by category.
/// </summary>
public enum ResourceRoot 
{
	/// <summary>
	/// 资源跟文件夹：有所有的子文件夹 (不能通过此文件加，要加到下面具体文件夹中)
	/// </summary>
	Root, 

	/// <summary>
	/// json文件夹
	/// </summary>
	JsonRoot,

	/// <summary>
	/// 预值体文件夹
	/// </summary>
	PrefabRoot,

	/// <summary>
	/// 动画文件夹
	/// </summary>
	AnimationRoot,

	/// <summary>
	/// 图片文件夹
	/// </summary>
	TextureRoot,

	/// <summary>
	/// 音频文件夹
	/// </summary>
	AudioRoot
};

/// <summary>
/// Source of a prefab; Auto uses the default setting.
/// </summary>
public enum PrefabFrom
{
	/// <summary>
	/// 默认设置
	/// </summary>
	Auto ,

	/// <summary>
	/// 加载Resources的资源
	/// </summary>
	Resources ,

	/// <summary>
	/// 加载Bundle的资源
	/// </summary>
	Bundle ,
}
