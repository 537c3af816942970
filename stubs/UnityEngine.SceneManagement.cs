// Stand-in for Unity's scene manager (namespace UnityEngine.SceneManagement). The host registers one
// builder per build index, standing in for the scene files; a load happens at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        private static int activeIndex = -1;
        private static int? pendingIndex;

        /// <summary>For the host: the code that builds the scene of that build index.</summary>
        public static void Register(int sceneBuildIndex, Action build)
        {
            builders[sceneBuildIndex] = build;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            pendingIndex = sceneBuildIndex;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = activeIndex };
        }

        /// <summary>
        /// The old scene's objects go, except those kept by DontDestroyOnLoad; the builder makes the
        /// new scene, and its behaviours get Awake.
        /// </summary>
        internal static bool LoadPendingScene()
        {
            if (pendingIndex == null)
            {
                return false;
            }
            activeIndex = pendingIndex.Value;
            pendingIndex = null;
            foreach (GameObject gameObject in GameObject.live.Where(g => !g.root.kept).ToList())
            {
                Object.Destroy(gameObject);
            }
            builders[activeIndex]();
            Player.Awake();
            return true;
        }
    }
}
