/*
 * Records the player ball's path during a run and replays past runs as ghosts. StartRun shows and
 * starts every stored ghost and opens a new log. MUpdate then samples the ball's position every
 * sampleInterval seconds. OnLevelRestarted stops all ghosts, then turns the log into a new hidden
 * ghost. It can simplify the log first and write it to a text file, and it keeps at most
 * maxReplaysPerLevel ghosts. If a log still exceeds maxLogs after simplifying, recording is
 * cancelled and the log is set to null, so no ghost is made.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public class PhantomBlastRunRecorder : ManagedBehaviour
{
    public Transform playerBall;
    public float sampleInterval = 0.1f;
    
    public bool SaveReplayTextFile = false;
    public bool compressRecording = true;
    [Tooltip("Higher Compression Factor = More Lossy Animation")]
    public float compressionFactor = 1f;
    [Tooltip("-1 for no maximum")]
    public int maxLogs = 1000;
    public int maxReplaysPerLevel = 10;
    public PhantomBlastReplayGhost ghostPrefab;
    public string FileName = "PhantomBlastRecording";
    
    
    private List<PhantomBlastReplayGhost> _replayGhosts = new List<PhantomBlastReplayGhost>();
    private bool _runStarted = false;
    /// <summary>
    /// This is null before the first run and after a cancelled recording.
    /// </summary>
    private List<PositionAtTime> _positionLog;
    private float _sampleTimer;
    private float _runTimer;
    private bool _recordingCanceled;
    
    public void OnLevelRestarted()
    {
        for (int i = 0, j = _replayGhosts.Count; i < j; i++)
        {
            if (_replayGhosts[i] != null)
            {
                _replayGhosts[i].replayAnim.Stop();
                _replayGhosts[i].OnReplayFinished();
            }
        }
        
        if (_positionLog != null)
        {
            PhantomBlastReplayGhost replay = Instantiate(ghostPrefab);

            if (compressRecording)
            {
                CompressRecording(ref _positionLog);
            }
            SaveRecording(_positionLog);
            replay.CreateAnimation(_positionLog);
            replay.gameObject.SetActive(false);

            _replayGhosts.Add(replay);
            // Example: with a limit of 10, adding the eleventh ghost drops the oldest one at index
            // 0 from the list.
            if (_replayGhosts.Count > maxReplaysPerLevel)
            {
                _replayGhosts.RemoveAt(0);
            }
        }
    }

    public void ClearReplays()
    {
        for (int i = 0, j = _replayGhosts.Count; i < j; i++)
        {
            if (_replayGhosts[i] != null)
            {
                Destroy(_replayGhosts[i].gameObject);
            }
        }

        if (_replayGhosts != null)
        {
            _replayGhosts.Clear();
        }
        if (_positionLog != null)
        {
            _positionLog.Clear();
        }
    }
    
    public void StartRun()
    {
        // Ghosts are kept inactive between runs; here they are shown and restarted together with
        // the new run.
        for (int i = 0, j = _replayGhosts.Count; i < j; i++)
        {
            _replayGhosts[i].gameObject.SetActive(true);
            _replayGhosts[i].StartReplay();
        }
        _sampleTimer = 0;
        _runTimer = 0;
        _positionLog = new List<PositionAtTime>();
        _recordingCanceled = false;
        _runStarted = true;
    }


    public override void MUpdate()
    {
        base.MUpdate();
        
        if (_runStarted && !_recordingCanceled)
        {
            _runTimer += Time.deltaTime;
            _sampleTimer += Time.deltaTime;

            // The timer resets to 0 instead of subtracting the interval, so gaps can run longer.
            // Example: 0.03 s frames with a 0.1 s interval give a sample about every 0.12 s.
            if (_sampleTimer >= sampleInterval)
            {
                _sampleTimer = 0;
                _positionLog.Add(new PositionAtTime(_runTimer, playerBall.position));
                
                // A value of -1 turns the cap off. Once over the cap, the uncompressed log is
                // saved and then compressed. If it is still too long, the run stops recording.
                if (maxLogs != -1 && _positionLog.Count > maxLogs)
                {
                    // save so far and compress recording
                    SaveRecording(_positionLog);
                    CompressRecording(ref _positionLog);

                    if (_positionLog.Count > maxLogs)
                    {
                        _recordingCanceled = true;
                        _positionLog = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Slides a three-sample window along the log and drops the middle sample when the three points
    /// are nearly in a line. The test is the triangle's area against compressionFactor divided by
    /// the window's time span. Example: a factor of 1 over a 0.2 s span allows an area below 5.
    /// When the ball stops at the middle point, or starts from it, that point is kept and a copy is
    /// added half a sample interval after or before it. This keeps the pause in place.
    /// </summary>
    void CompressRecording(ref List<PositionAtTime> pLog)
    {
        int pointsRemoved = 0;

        float tetherPositionDistance = 0.15f;
        
        bool isTrianglePolygon = false;
        bool tetherStartPosition = false;
        bool tetherEndPosition = false;

        for (int i = 0; i < pLog.Count - 2; i++)
        {
            Vector3 p1 = new Vector3(pLog[i].xPos, pLog[i].yPos, pLog[i].zPos);
            Vector3 p2 = new Vector3(pLog[i + 1].xPos, pLog[i + 1].yPos, pLog[i + 1].zPos);
            Vector3 p3 = new Vector3(pLog[i + 2].xPos, pLog[i + 2].yPos, pLog[i + 2].zPos);

            float triangleArea = CalcArea(p1, p2, p3);
            isTrianglePolygon = triangleArea < compressionFactor / (pLog[i + 2].time - pLog[i].time);

            tetherStartPosition = false;
            tetherEndPosition = false;
            if (isTrianglePolygon)
            {
                float dist1 = Vector3.Distance(p1, p2);
                float dist2 = Vector3.Distance(p2, p3);
                // One segment longer than 0.15 and the other shorter marks where the ball comes to
                // rest at p2 or sets off from it.
                tetherStartPosition = dist1 > tetherPositionDistance && dist2 < tetherPositionDistance;
                tetherEndPosition = dist1 < tetherPositionDistance && dist2 > tetherPositionDistance;
            }
            if (isTrianglePolygon && !tetherEndPosition && !tetherStartPosition)
            {
                pLog.RemoveAt(i + 1);
                pointsRemoved += 1;
                // The loop's increment then brings i back, so the same first point is tested
                // against its new neighbours.
                i -= 1; // start again with same i
            }
            else if (tetherStartPosition)
            {
                pLog.Insert(i + 2, new PositionAtTime(pLog[i+1].time + (sampleInterval * 0.5f), p2));
                pointsRemoved -= 1;
                // Together with the loop's increment, this moves past both p2 and its inserted
                // copy.
                i += 1;
            }
            else if (tetherEndPosition)
            {
                pLog.Insert(i + 1, new PositionAtTime(pLog[i+1].time - (sampleInterval * 0.5f), p2));
                pointsRemoved -= 1;
                i += 1;
            }
        }
        
        float percentReduction = ((float) (pointsRemoved) / (float) (pLog.Count + pointsRemoved)) * 100.0f;
    }
    
    /// <summary>
    /// Half the length of the cross product of the two edges that meet at p2. Example: (0,0,0),
    /// (1,0,0), (1,1,0) gives a cross product of length 1 and an area of 0.5.
    /// </summary>
    float CalcArea(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        Vector3 aVector = p1 - p2;
        Vector3 bVector = p3 - p2;
        Vector3 crossProduct = Vector3.Cross(aVector, bVector);

        return Vector3.Magnitude(crossProduct) / 2.0f;
    }
    
    
    // Simple Save
    // Format of each log is: time(float), xPos(float), yPos(float), zPos(float)
    // seperate logs with ":", e.g. 0.1,1,1,1:0.2,2,2,2:0.3,3,3,3:0.4,4,4,4
    
    void SaveRecording(List<PositionAtTime> pLog)
    {
        // Convert Output List to string
        StringBuilder sb = new StringBuilder();
        for (int i = 0, j = pLog.Count; i < j; i++)
        {
            if (i != 0) sb.Append(":");
            // The invariant culture always writes "." as the decimal point, which keeps numbers
            // apart from the "," and ":" separators on any device locale.
            sb.Append(pLog[i].time.ToString(CultureInfo.InvariantCulture) + "," + pLog[i].xPos.ToString(CultureInfo.InvariantCulture)
                      + "," + pLog[i].yPos.ToString(CultureInfo.InvariantCulture) + "," + pLog[i].zPos.ToString(CultureInfo.InvariantCulture));
        }

        if (SaveReplayTextFile)
        {
            // The path is relative, so it resolves against the process's current directory.
            File.WriteAllText("Assets/Minigames/Games/PhantomBlast/Recordings/" + FileName + ".txt", sb.ToString());
        }
    }
    
    /// <summary>
    /// Reads back the format written by SaveRecording. An entry with fewer than four fields, or any
    /// field that is not a number (including an empty string), makes this throw.
    /// </summary>
    List<PositionAtTime> PraseRecordingString(string savedString)
    {
        List<PositionAtTime> positionLog = new List<PositionAtTime>();

        string[] positions = savedString.Split(':');
        for (int i = 0, j = positions.Length; i < j; i++)
        {
            string[] position = positions[i].Split(',');
            positionLog.Add(new PositionAtTime(float.Parse(position[0], NumberFormatInfo.InvariantInfo)
                                , float.Parse(position[1], NumberFormatInfo.InvariantInfo)
                                , float.Parse(position[2], NumberFormatInfo.InvariantInfo)
                                , float.Parse(position[3], NumberFormatInfo.InvariantInfo)));
        }
        return positionLog;
    }
    
    /// <summary>
    /// One sample: the seconds since StartRun and the ball's world position, stored as separate
    /// floats.
    /// </summary>
    public struct PositionAtTime
    {
        public float time;
        public float xPos;
        public float yPos;
        public float zPos;

        public PositionAtTime(float time, Vector3 position)
        {
            this.time = time;
            this.xPos = position.x;
            this.yPos = position.y;
            this.zPos = position.z;
        }
        
        public PositionAtTime(float time, float xPos, float yPos, float zPos)
        {
            this.time = time;
            this.xPos = xPos;
            this.yPos = yPos;
            this.zPos = zPos;
        }
    }
}
