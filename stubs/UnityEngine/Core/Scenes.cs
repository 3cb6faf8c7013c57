// Stand-in for the game engine's scene management (not the engine): a load hands the scene name to a hook that builds it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }
    public enum LocalPhysicsMode { None, Physics2D, Physics3D }
    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode { get; set; }
        public LocalPhysicsMode localPhysicsMode { get; set; }
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int h;
        internal Scene(int handle) { h = handle; }
        SceneManager.Info I => SceneManager.Get(h);
        public int handle => h;
        public string name { get => I?.name; set { if (I != null) I.name = value; } }
        /// <summary>
        /// A fixed folder built from the scene name, unlike Unity, where path is the real location
        /// of the scene asset in the project.
        /// </summary>
        public string path => I == null ? null : "Assets/Scenes/" + I.name + ".unity";
        public int buildIndex => I == null ? -1 : SceneManager.ScenesInBuild.IndexOf(I.name);
        public bool isLoaded => I != null && I.loaded;
        public bool isDirty => false;
        public bool IsValid() => I != null;
        public int rootCount => Roots().Count();
        IEnumerable<GameObject> Roots() { int hh = h; return Transform.roots.Select(t => t.gameObjectRef).Where(g => !g.destroyed && g.sceneHandle == hh); }
        public GameObject[] GetRootGameObjects() => Roots().ToArray();
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(Roots()); }
        public bool Equals(Scene other) => h == other.h;
        public override bool Equals(object o) => o is Scene s && s.h == h;
        public override int GetHashCode() => h;
        public static bool operator ==(Scene a, Scene b) => a.h == b.h;
        public static bool operator !=(Scene a, Scene b) => a.h != b.h;
    }

    public static class SceneManager
    {
        internal class Info { public int handle; public string name; public bool loaded = true; }
        class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; }

        internal const int DontDestroyHandle = -1;
        static readonly List<Info> scenes = new List<Info>();
        static readonly List<Pending> pending = new List<Pending>();
        static int nextHandle = 1;
        internal static int activeHandle;
        static readonly Info dontDestroy = new Info { handle = DontDestroyHandle, name = "DontDestroyOnLoad" };

        // The scenes of the build, by index (filled by the program's start).
        public static List<string> ScenesInBuild = new List<string>();
        // Called with the scene name whenever a scene loads; the program's start fills it to create the scene's root objects.
        public static Action<string> SceneLoader;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }
        internal static void Reset()
        {
            scenes.Clear(); pending.Clear();
            scenes.Add(new Info { handle = nextHandle++, name = ScenesInBuild.Count > 0 ? ScenesInBuild[0] : "Main" });
            activeHandle = scenes[0].handle;
        }
        internal static Info Get(int h) => h == DontDestroyHandle ? dontDestroy : scenes.FirstOrDefault(s => s.handle == h);

        public static int sceneCount => scenes.Count;
        public static int sceneCountInBuildSettings => ScenesInBuild.Count;
        public static Scene GetActiveScene() => new Scene(activeHandle);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || scene.handle == DontDestroyHandle) return false;
            var old = GetActiveScene();
            activeHandle = scene.handle;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(scenes[index].handle);
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.name == name)?.handle ?? 0);
        public static Scene GetSceneByPath(string path) => GetSceneByName(System.IO.Path.GetFileNameWithoutExtension(path));
        public static Scene GetSceneByBuildIndex(int index) => index >= 0 && index < ScenesInBuild.Count ? GetSceneByName(ScenesInBuild[index]) : default;
        public static Scene CreateScene(string name)
        {
            var i = new Info { handle = nextHandle++, name = name };
            scenes.Add(i);
            return new Scene(i.handle);
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go != null && scene.IsValid() && go.transform.parent == null) go.sceneHandle = scene.handle;
        }

        static string NameOf(int index)
        {
            if (index >= 0 && index < ScenesInBuild.Count) return ScenesInBuild[index];
            Debug.LogError("Scene with build index " + index + " couldn't be loaded because it is not in the build settings");
            return null;
        }
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Request(sceneName, mode, null);
        /// <summary>
        /// This returns a default, invalid Scene and ignores localPhysicsMode. Unity returns a
        /// handle to the scene being loaded.
        /// </summary>
        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters) { Request(sceneName, parameters.loadSceneMode, null); return default; }
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { var n = NameOf(sceneBuildIndex); if (n != null) Request(n, mode, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { var op = new AsyncOperation(); Request(sceneName, mode, op); return op; }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => LoadSceneAsync(sceneName, parameters.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { var n = NameOf(sceneBuildIndex); return n == null ? null : LoadSceneAsync(n, mode); }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(scenes.FirstOrDefault(s => s.name == sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(scenes.FirstOrDefault(s => s.name == NameOf(sceneBuildIndex)));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(Get(scene.handle));
        /// <summary>
        /// The options are ignored in this stub. Unity uses them to decide whether objects embedded
        /// in the scene are unloaded too.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);
        [Obsolete] public static bool UnloadScene(string sceneName) => UnloadSceneAsync(sceneName) != null;

        static void Request(string name, LoadSceneMode mode, AsyncOperation op)
        {
            pending.Add(new Pending { name = name, mode = mode, op = op });
        }

        // Runs at the start of a frame: performs the loads asked for since the last frame.
        internal static void ProcessPending()
        {
            if (pending.Count == 0) return;
            foreach (var p in pending.ToArray())
            {
                if (p.op != null && !p.op.allowSceneActivation) { p.op.progressValue = 0.9f; continue; }
                pending.Remove(p);
                DoLoad(p.name, p.mode);
                p.op?.Complete();
            }
        }

        static void DoLoad(string name, LoadSceneMode mode)
        {
            var old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                foreach (var t in Transform.roots.ToArray())
                    if (t.gameObjectRef.sceneHandle != DontDestroyHandle) Lifecycle.DestroyNow(t.gameObjectRef);
                foreach (var s in scenes.ToArray()) { scenes.Remove(s); s.loaded = false; sceneUnloaded?.Invoke(new Scene(s.handle)); }
                Resources.UnloadUnusedAssets();
            }
            var info = new Info { handle = nextHandle++, name = name };
            scenes.Add(info);
            var scene = new Scene(info.handle);
            int keep = activeHandle;
            activeHandle = info.handle;
            if (mode == LoadSceneMode.Single) Time.levelLoadD = Time.timeD;
            try { SceneLoader?.Invoke(name); } catch (Exception e) { Player.Report(e); }
            if (mode == LoadSceneMode.Additive && Get(keep) != null) activeHandle = keep;
            try
            {
                sceneLoaded?.Invoke(scene, mode);
                if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, scene);
            }
            catch (Exception e) { Player.Report(e); }
        }

        /// <summary>
        /// This unloads at once inside the call and returns an operation that is already complete,
        /// whereas Unity unloads over later frames. Nothing here stops the last loaded scene from
        /// being unloaded, which Unity refuses to do.
        /// </summary>
        static AsyncOperation Unload(Info info)
        {
            var op = new AsyncOperation();
            if (info == null || info.handle == DontDestroyHandle) { op.Complete(); return null; }
            foreach (var t in Transform.roots.ToArray())
                if (t.gameObjectRef.sceneHandle == info.handle) Lifecycle.DestroyNow(t.gameObjectRef);
            scenes.Remove(info); info.loaded = false;
            if (activeHandle == info.handle && scenes.Count > 0) activeHandle = scenes[0].handle;
            sceneUnloaded?.Invoke(new Scene(info.handle));
            op.Complete();
            return op;
        }
    }

    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath) => SceneManager.ScenesInBuild.IndexOf(System.IO.Path.GetFileNameWithoutExtension(scenePath));
        public static string GetScenePathByBuildIndex(int buildIndex) => buildIndex >= 0 && buildIndex < SceneManager.ScenesInBuild.Count ? "Assets/Scenes/" + SceneManager.ScenesInBuild[buildIndex] + ".unity" : "";
    }
}
