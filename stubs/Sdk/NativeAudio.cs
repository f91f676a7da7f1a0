// Stand-in for E7.Native (Native Audio): a played sound's controller; nothing is heard.
namespace E7.Native
{
    public class NativeAudioController
    {
        public void Stop()
        {
        }
    }
}
