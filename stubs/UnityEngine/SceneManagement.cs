// Stand-in for UnityEngine.SceneManagement: scenes loaded and unloaded additively by build name.
// There are no scene files: the host registers, per build name, the code that makes what the scene
// holds (SceneManager.Register); objects it makes get Awake/OnEnable once the scene has loaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Load and unload requests wait in a queue with their AsyncOperation until ProcessPending runs
    /// them in request order, so LoadScene and LoadSceneAsync never load on the call itself; a
    /// Single load first queues an unload of every scene present. While a builder runs, TargetScene
    /// points new objects at that scene, and with no active scene it builds an empty "Untitled" one
    /// at once.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public string name;
        public bool loaded, building;
    }

    /// <summary>
    /// Unlike Unity's Scene, this one has no name, buildIndex or IsValid.
    /// </summary>
    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public bool isLoaded => data != null && data.loaded;
        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            if (data != null)
                foreach (var c in Lifecycle.components)
                    if (c is Transform t && !t.destroyed && t.parent == null && t.gameObject.ownScene == data) list.Add(t.gameObject);
            return list.ToArray();
        }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        static readonly List<SceneData> _scenes = new List<SceneData>();
        static readonly List<(SceneData scene, AsyncOperation op, bool load)> _pending = new List<(SceneData, AsyncOperation, bool)>();
        static SceneData _active, _building;

        /// <summary>Host: what the scene of this build name holds, made when it loads.</summary>
        public static void Register(string buildName, Action build) => _builders[buildName] = build;
        /// <summary>Host: told of every scene loaded (true) and unloaded (false).</summary>
        public static event Action<string, bool> onSceneChange;

        public static int sceneCount => _scenes.Count;
        public static Scene GetSceneByName(string name) => new Scene(_scenes.Find(s => s.name == name));
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            _active = scene.data;
            return true;
        }

        internal static SceneData TargetScene()
        {
            if (_building != null) return _building;
            if (_active == null) Build(new SceneData { name = "Untitled" });
            return _active;
        }

        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(name, mode);

        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            if (mode == LoadSceneMode.Single)
                foreach (var s in _scenes.ToArray()) _pending.Add((s, new AsyncOperation(), false));
            var data = new SceneData { name = name };
            _scenes.Add(data);
            _pending.Add((data, op, true));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            if (scene.data == null || !_scenes.Contains(scene.data)) return null;
            _pending.Add((scene.data, op, false));
            return op;
        }

        /// <summary>Called at the start of each frame: pending loads and unloads finish.</summary>
        internal static void ProcessPending()
        {
            var work = _pending.ToArray();
            _pending.Clear();
            foreach (var (scene, op, load) in work)
            {
                if (load) Build(scene);
                else Unload(scene);
                op.Finish();
            }
        }

        static void Build(SceneData scene)
        {
            if (!_scenes.Contains(scene)) _scenes.Add(scene);
            scene.building = true;
            _building = scene;
            try
            {
                if (_builders.TryGetValue(scene.name, out var build)) build();
                else if (scene.name != "Untitled") Debug.LogWarning("Scene '" + scene.name + "' has no contents registered");
            }
            catch (Exception e) { Host.Report(e); }
            finally { _building = null; scene.building = false; }
            scene.loaded = true;
            if (_active == null) _active = scene;
            foreach (var root in new Scene(scene).GetRootGameObjects()) Lifecycle.Activate(root);
            onSceneChange?.Invoke(scene.name, true);
        }

        static void Unload(SceneData scene)
        {
            foreach (var root in new Scene(scene).GetRootGameObjects()) Lifecycle.DestroyNow(root);
            scene.loaded = false;
            _scenes.Remove(scene);
            if (_active == scene) _active = _scenes.Count > 0 ? _scenes[0] : null;
            onSceneChange?.Invoke(scene.name, false);
        }

        internal static void Reset()
        {
            _scenes.Clear();
            _pending.Clear();
            _builders.Clear();
            _active = _building = null;
            onSceneChange = null;
        }
    }
}
