using System;

namespace SRDebugger.CrossPlatform.Interop
{
    /// <summary>
    /// A P/Invoke callback annotation is required when using IL2CPP AOT compilation on iOS to enable reverse P/Invoke so native libraries can callback managed code.
    /// Removing this attribute will cause crashes/problems on iOS.
    /// </summary>
    /// <remarks>
    ///
    /// Having this attribute prevents the IL2CPP code stripping from removing the method if it determines the method is
    /// unused. Any methods that are used as P/Invoke callbacks MUST have this attribute. You may leave off the type
    /// parameter in Unity 5.2.2p4 and newer.
    ///
    /// Refer to the Unity documentation for more information: http://docs.unity3d.com/Manual/PluginsForIOS.html#Callbacks
    /// </remarks>
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
