// Stand-in for the engine's UnityEngine.SceneManagement: the active scene's index; LoadScene asks Engine to
// rebuild the scene through the host's Engine.SceneBuilder at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int buildIndex)
        {
            this.buildIndex = buildIndex;
        }

        public int buildIndex { get; }
    }

    public class SceneManager
    {
        private static int _active;

        public static Scene GetActiveScene()
        {
            return new Scene(_active);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            _active = sceneBuildIndex;
            Engine.RequestScene(sceneBuildIndex);
        }

        internal static void Reset()
        {
            _active = 0;
        }
    }
}
