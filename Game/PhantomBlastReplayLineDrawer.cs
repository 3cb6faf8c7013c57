/*
 * Draws a recorded run as red gizmo lines in the Scene view, including in edit mode. On enable it
 * parses replayFile's text into PositionAtTime records, and OnDrawGizmos joins each consecutive
 * pair of positions.
 */
using MiniGames.PhantomBlast;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[ExecuteInEditMode]
public class PhantomBlastReplayLineDrawer : MonoBehaviour {

    public TextAsset replayFile;

    List<PhantomBlastRunRecorder.PositionAtTime> _recording;

    void OnEnable () {
        // With no file assigned, _recording keeps whatever an earlier enable parsed, or stays
        // null.
        if (replayFile != null) {
            _recording = ParseRecordingString(replayFile.ToString());
        }
    }

    List<PhantomBlastRunRecorder.PositionAtTime> ParseRecordingString (string savedString) {
        List<PhantomBlastRunRecorder.PositionAtTime> retVal = new List<PhantomBlastRunRecorder.PositionAtTime>();
        // Records are separated by ':' and each has four comma-separated numbers passed in order
        // to the PositionAtTime constructor. A trailing ':' leaves an empty record, and
        // float.Parse throws a FormatException on it.
        string[] recordingPoints = savedString.Split(':');

        for (int i=0; i < recordingPoints.Length; i++) {
            // InvariantInfo makes '.' the decimal separator whatever the machine's culture.
            string[] pointData = recordingPoints[i].Split(',');
            retVal.Add(
                new PhantomBlastRunRecorder.PositionAtTime(
                    float.Parse(pointData[0], NumberFormatInfo.InvariantInfo),
                    float.Parse(pointData[1], NumberFormatInfo.InvariantInfo),
                    float.Parse(pointData[2], NumberFormatInfo.InvariantInfo),
                    float.Parse(pointData[3], NumberFormatInfo.InvariantInfo)
                )
            );
        }

        return retVal;
    }

    void OnDrawGizmos () {
        if (_recording != null) {
            Gizmos.color = Color.red;
            // n points give n-1 segments; a recording with 0 or 1 points draws nothing.
            for (int i=0; i < _recording.Count-1; i++) {
                Gizmos.DrawLine(new Vector3(_recording[i].xPos, _recording[i].yPos, _recording[i].zPos),
                                new Vector3(_recording[i+1].xPos, _recording[i+1].yPos, _recording[i+1].zPos));
            }
        }
    }
}
