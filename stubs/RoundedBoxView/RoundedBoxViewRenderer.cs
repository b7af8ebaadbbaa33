// Stand-in of the RoundedBoxView plugin: the init call of its Android renderer.
namespace RoundedBoxView.Forms.Plugin.Droid
{
    public class RoundedBoxViewRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}
