// Stand-in for the Vuforia AR engine and camera: datasets load image targets from their XML; the host sets what the camera tracks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaUnity
    {
        public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
    }

    /// <summary>On the AR camera; the camera has started on its first frame.</summary>
    public class VuforiaBehaviour : MonoBehaviour
    {
        public static VuforiaBehaviour Instance { get; private set; }
        readonly List<Action> _started = new List<Action>();
        bool _isStarted;

        void Awake() { Instance = this; }

        void Update()
        {
            if (_isStarted) return;
            _isStarted = true;
            foreach (var callback in _started.ToList()) callback();
        }

        public void RegisterVuforiaStartedCallback(Action callback)
        {
            _started.Add(callback);
            if (_isStarted) callback();
        }
    }

    public class Tracker
    {
        public bool IsActive { get; protected set; }
    }

    public class ObjectTracker : Tracker
    {
        public bool Start() { return IsActive = true; }
        public void Stop() { IsActive = false; }
        public DataSet CreateDataSet() { return new DataSet(); }
        /// <summary>
        /// Always true here and activates nothing. In Vuforia the tracker activates the data set's
        /// targets and can return false.
        /// </summary>
        public bool ActivateDataSet(DataSet dataSet) { return true; }

        public void DestroyAllDataSets(bool destroyTrackables)
        {
            if (destroyTrackables) StateManager.live.ForEach(t => UnityEngine.Object.Destroy(t.gameObject));
        }
    }

    public class TrackerManager
    {
        public static TrackerManager Instance { get; } = new TrackerManager();
        internal readonly ObjectTracker objectTracker = new ObjectTracker();
        readonly StateManager _stateManager = new StateManager();
        public T GetTracker<T>() where T : Tracker { return objectTracker as T; }
        public StateManager GetStateManager() { return _stateManager; }
    }

    public class DataSet
    {
        /// <summary>One active "New Game Object" with an ImageTargetBehaviour per image target in the XML.</summary>
        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            // storageType is ignored and path is read as a plain file path, whereas Vuforia
            // resolves the path according to the storage type.
            if (!File.Exists(path)) return false;
            foreach (var target in XDocument.Load(path).Descendants("ImageTarget"))
            {
                var go = new GameObject("New Game Object");
                var behaviour = go.AddComponent<ImageTargetBehaviour>();
                behaviour.ImageTarget = new ImageTarget { Name = (string)target.Attribute("name") };
                StateManager.live.Add(behaviour);
            }
            return true;
        }
    }

    public class StateManager
    {
        internal static readonly List<TrackableBehaviour> live = new List<TrackableBehaviour>();

        internal static void Reset()
        {
            live.Clear();
            TrackerManager.Instance.objectTracker.Stop();
            CameraDevice.Instance = new CameraDevice();
        }

        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
        {
            live.RemoveAll(t => !t);
            return live.ToList();
        }

        public void DestroyTrackableBehavioursForTrackable(Trackable trackable, bool destroyGameObject)
        {
            foreach (var t in live.Where(t => t && t.Trackable == trackable))
                UnityEngine.Object.Destroy(destroyGameObject ? (UnityEngine.Object)t.gameObject : t);
        }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class Trackable
    {
        public string Name { get; internal set; }
    }

    public class ImageTarget : Trackable
    {
        /// <summary>
        /// Always true here and has no effect.
        /// </summary>
        public bool StopExtendedTracking() { return true; }
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        readonly List<ITrackableEventHandler> _handlers = new List<ITrackableEventHandler>();
        public Status CurrentStatus { get; private set; }
        public virtual Trackable Trackable { get { return null; } }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { _handlers.Add(handler); }
        public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler) { return _handlers.Remove(handler); }

        /// <summary>Host-facing: what the camera sees of this target; handlers hear it only while the object tracker runs.</summary>
        public void SetStatus(Status status)
        {
            if (!TrackerManager.Instance.objectTracker.IsActive) return;
            var previous = CurrentStatus;
            CurrentStatus = status;
            foreach (var handler in _handlers.ToList()) handler.OnTrackableStateChanged(previous, status);
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
        public ImageTarget ImageTarget { get; internal set; }
        public override Trackable Trackable { get { return ImageTarget; } }
    }

    public class TurnOffBehaviour : MonoBehaviour { }

    /// <summary>The device camera; prints when the flash or the direction changes.</summary>
    public class CameraDevice
    {
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_CONTINUOUSAUTO }
        public enum CameraDirection { CAMERA_DEFAULT, CAMERA_BACK, CAMERA_FRONT }

        public static CameraDevice Instance { get; internal set; } = new CameraDevice();
        CameraDirection _direction = CameraDirection.CAMERA_BACK;
        bool _flash;

        public bool Init(CameraDirection direction)
        {
            if (direction != _direction) Debug.Log("Camera: " + direction);
            _direction = direction;
            return true;
        }

        /// <summary>
        /// These four do nothing here and always return true. The real camera calls can fail and
        /// report that by returning false.
        /// </summary>
        public bool Deinit() { return true; }
        public bool Start() { return true; }
        public bool Stop() { return true; }
        public bool SetFocusMode(FocusMode mode) { return true; }
        public CameraDirection GetCameraDirection() { return _direction; }

        public bool SetFlashTorchMode(bool on)
        {
            if (on != _flash) Debug.Log("Flash: " + (on ? "on" : "off"));
            _flash = on;
            return true;
        }
    }

    public class VuforiaRenderer
    {
        public enum VideoBackgroundReflection { VIDEO_BACKGROUND_REFLECTION_DEFAULT, VIDEO_BACKGROUND_REFLECTION_ON, VIDEO_BACKGROUND_REFLECTION_OFF }

        public struct VideoBGCfgData
        {
            public VideoBackgroundReflection reflection;
        }

        public static VuforiaRenderer Instance { get; } = new VuforiaRenderer();
        VideoBGCfgData _config;
        public VideoBGCfgData GetVideoBackgroundConfig() { return _config; }
        public void SetVideoBackgroundConfig(VideoBGCfgData config) { _config = config; }
    }
}
