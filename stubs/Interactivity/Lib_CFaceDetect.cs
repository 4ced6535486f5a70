// Stand-in for the face detector's wrapper, which can't be had: only the result type that
// FaceDataList reads.

/// <summary>
/// The face detector's wrapper.
/// </summary>
public class Lib_CFaceDetect
{
    /// <summary>
    /// One detected face.
    /// </summary>
    public struct DetectResult_ex
    {
        /// <summary>The face rectangle: x, y, w, h</summary>
        public int[] rect;
    }
}
