// Stand-in for Mono.Android (Android.Runtime, Android.Util): marker types only; resource ids need no runtime fix-up.
using System;

namespace Android.Runtime {
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util {
    public interface IAttributeSet { }
}
