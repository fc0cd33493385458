// Stand-in for Photon.Pun.Simple's net tick callbacks: registered IOnPostSimulate objects are called
// after each fixed step, with a net tick every TickEngineSettings.sendEveryXTick steps.
using System.Collections.Generic;
using System.Linq;

namespace Photon.Pun.Simple
{
    public interface IOnPostSimulate
    {
        void OnPostSimulate(int frameId, int subFrameId, bool isNetTick);
    }

    public static class TickEngineSettings
    {
        public static int sendEveryXTick = 3;
    }

    public static class NetMasterCallbacks
    {
        static readonly List<IOnPostSimulate> postSimulate = new List<IOnPostSimulate>();
        static int frameId, subFrameId;

        public static void RegisterCallbackInterfaces(object c, bool register = true, bool delay = false)
        {
            if (!(c is IOnPostSimulate p)) return;
            if (register) postSimulate.Add(p);
            else postSimulate.Remove(p);
        }

        internal static void PostSimulate()
        {
            bool netTick = ++subFrameId >= TickEngineSettings.sendEveryXTick;
            if (netTick) { subFrameId = 0; frameId++; }
            foreach (var p in postSimulate.ToList())
                UnityEngine.Engine.Guard(() => p.OnPostSimulate(frameId, subFrameId, netTick));
        }

        internal static void Reset() { postSimulate.Clear(); frameId = subFrameId = 0; }
    }
}
