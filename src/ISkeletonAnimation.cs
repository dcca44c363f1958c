/// <summary>
/// Callback taking a SkeletonRenderer, used for the three bone-update events below.
/// </summary>
public delegate void UpdateBonesDelegate(SkeletonRenderer skeletonRenderer);

public interface ISkeletonAnimation
{
	event UpdateBonesDelegate UpdateLocal;
	event UpdateBonesDelegate UpdateWorld;
	event UpdateBonesDelegate UpdateComplete;

	void LateUpdate();
}
