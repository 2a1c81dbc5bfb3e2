// Stand-in for Mono.Android (Java.Lang, Java.Util): no JNI handles or peers; UUID is a plain value type over System.Guid text.
using System;

namespace Java.Lang {
    public class Object { }
}

namespace Java.Util {
    public sealed class UUID : Java.Lang.Object {
        readonly Guid value;
        UUID(Guid value) { this.value = value; }
        public static UUID FromString(string name) => new UUID(Guid.Parse(name));
        public override bool Equals(object o) => o is UUID u && u.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString("D");
    }
}
