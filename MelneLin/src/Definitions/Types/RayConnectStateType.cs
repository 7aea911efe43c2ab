/*
 * Connection and learning-center loading states as six single bits from 1 to 32, so zero matches
 * no named state.
 */
using System;

namespace MelneLin.Definitions.Types
{
    [Flags]
    public enum RayConnectStateType
    {
        NotConnected = 1 << 0,
        WifiInfoShowing = 1 << 1,
        Connecting = 1 << 2,
        Connected = 1 << 3,
        LoadingLearningCenter = 1 << 4,
        ErrorLoadingLearningCenter = 1 << 5
    }
}
