/*
 * Records the object's pose, game time and combined trial score every 0.2 s of real time while
 * recording, and logs checkpoint times on request. GetRecordingBytes packs both lists and the
 * player's selected character and ride skin identifiers into a RecordingContainerBinary byte
 * array, which GhostPlayer decodes for playback. SaveRecordingFile writes such bytes through
 * IOUtil. StartRecording and StopRecording control the sampling coroutine, and ClearRecording
 * empties both lists between runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class GhostRecorder : MonoBehaviour
{
    private bool isRecording;
    private Coroutine recordingRoutine;

    private List<RecordObject> recording = new List<RecordObject>(250);
    List<CheckpointObject> checkpointTimes = new List<CheckpointObject>();

    /// <summary>
    /// Returns the list itself, not a copy, so changes made by the caller show up in later saves.
    /// </summary>
    public List<RecordObject> GetRecordingData()
    {
        return recording;
    }

    public void StartRecording()
    {
        // Prevents a second sampling coroutine from starting.
        if (isRecording)
        {
            return;
        }

        isRecording = true;
        recordingRoutine = StartCoroutine(RecordingRoutine());
    }

    public void StopRecording()
    {
        // The sampling coroutine is stopped at once.
        isRecording = false;
        if (recordingRoutine != null)
        {
            StopCoroutine(recordingRoutine);
            recordingRoutine = null;
        }
    }

    public void ClearRecording()
    {
        recording.Clear();
        checkpointTimes.Clear();
    }

    /// <summary>
    /// Replaces the list reference; later samples are appended to the given list.
    /// </summary>
    public void AssignRecordedData(List<RecordObject> recording)
    {
        this.recording = recording;
    }

    public byte[] GetRecordingBytes()
    {
        RecordingContainerBinary container = new RecordingContainerBinary();
        container.recordingArray = new RecordObjectBinary[recording.Count];
        for (int recordingNr = 0; recordingNr < recording.Count; recordingNr++)
        {
            Vector3 recPos = recording[recordingNr].position;
            Quaternion recRot = recording[recordingNr].rotation;
            float recTime = recording[recordingNr].timestamp;
            uint recScore = recording[recordingNr].score;

            RecordObjectBinary recBin = new RecordObjectBinary(recPos,
                recRot,
                recTime,
                recScore);
            container.recordingArray[recordingNr] = recBin;
        }

        container.checkpointArray = checkpointTimes.ToArray();

        // Without player data, the identifiers are left unset in the container.
        if (GameController.PlayerData != null)
        {
            container.characterId =
                GameController.PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
            container.rideId =
                GameController.PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        }

        byte[] writeContainer = RecordingContainerBinary.ToByteArray(container);

        return writeContainer;
    }

    public void SaveRecordingFile(byte[] data = null)
    {
        if (data == null)
        {
            data = GetRecordingBytes();
        }

        // Colons and dots become hyphens for the file name: a time string of "01:23.45" turns into
        // "01-23-45".
        string time = TimeToStringUtil.SecondsToStringMMSSZZ(LevelManager.Instance.GameTime);
        time = time.Replace(":", "-");
        time = time.Replace(".", "-");

        int levelNr = 0;
        if (GameController.PlayerData != null)
        {
            levelNr = (int) GameController.PlayerData.selectedLevelIndex;
        }

        string recordingName = string.Empty;
        // Daily modes name the file from the league alone, with no level or time.
        if (Singleton<GameController>.Instance.GameMode == GameMode.DailyChallenge || Singleton<GameController>.Instance.GameMode == GameMode.DailyScoreChallenge)
        {
            recordingName = string.Format("DC_{0}",Singleton<DailyChallengeController>.Instance.league);
        }
        else
        {
            recordingName = string.Format("Level_{0}_{1}", levelNr, time);
        }
        
        IOUtil.SaveBinary(data, recordingName, "Recordings");
    }

    public void SaveCheckpoint(string checkpointID)
    {
        CheckpointObject newObject = new CheckpointObject();
        newObject.checkpointID = checkpointID;
        // Stamped with game time, the same clock as the samples, so GhostPlayer can place
        // checkpoints on the recording timeline.
        newObject.timestamp = LevelManager.Instance.GameTime;
        checkpointTimes.Add(newObject);
    }

    private IEnumerator RecordingRoutine()
    {
        while (isRecording)
        {
            RecordObject record = new RecordObject();
            record.position = transform.position;
            record.rotation = transform.rotation;
            record.timestamp = LevelManager.Instance.GameTime;
            // The stored score is the sum of the normal and delayed trial scores, cast to uint.
            record.score = (uint)(LevelManager.Instance.scoreManager.NormalTrialScore + LevelManager.Instance.scoreManager.DelayedTrialScore);
            recording.Add(record);
            // The wait is in real time, so sampling runs about five times per second regardless of
            // time scale; timestamps follow game time, and GhostPlayer interpolates between them.
            yield return new WaitForSecondsRealtime(0.2f);
        }
    }
}
