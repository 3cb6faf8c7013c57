/*
 * Reports profiler support and recording state, and starts or stops recording to a file.
 */
namespace Unity.Performance
{
    public interface IProfilerControl
    {
        bool supported { get; }
        bool recording { get; }
        void StartRecording(string filePath);
        void StopRecording();
    }
}
