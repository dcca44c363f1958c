/// <summary>
/// Implementers rebuild their path; the flag asks for a full rebuild.
/// </summary>
public interface Ferr2D_IPath
{
    void RecreatePath(bool aFullRebuild);
}
