// Stand-in for Unity's Android bridge (UnityEngine.AndroidJavaObject/Class, AndroidJNI): calls go by
// reflection to stand-in Java classes in this folder, found by their Java name ([JavaClass]).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class JavaClassAttribute : Attribute
    {
        public readonly string name;
        public JavaClassAttribute(string name) { this.name = name; }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly object target;
        readonly Type type;

        internal AndroidJavaObject(object target, Type type) { this.target = target; this.type = type; }

        internal static Type FindClass(string name)
        {
            name = name.Replace('/', '.');
            return typeof(AndroidJavaObject).Assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<JavaClassAttribute>()?.name == name)
                ?? throw new Exception("java.lang.ClassNotFoundException: " + name);
        }

        internal static object Invoke(Type type, object target, string name, object[] args)
        {
            var flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance | BindingFlags.Static);
            var mi = type.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length)
                ?? throw new Exception("java.lang.NoSuchMethodError: " + name);
            var ps = mi.GetParameters();
            var converted = args.Select((a, i) => a == null || ps[i].ParameterType.IsInstanceOfType(a) ? a : Convert.ChangeType(a, ps[i].ParameterType)).ToArray();
            return mi.Invoke(mi.IsStatic ? null : target, converted);
        }

        static T As<T>(object value) =>
            typeof(T) == typeof(AndroidJavaObject) && value != null ? (T)(object)new AndroidJavaObject(value, value.GetType()) : (T)value;

        public void Call(string methodName, params object[] args) => Invoke(type, target, methodName, args);
        public T Call<T>(string methodName, params object[] args) => As<T>(Invoke(type, target, methodName, args));
        public void CallStatic(string methodName, params object[] args) => Invoke(type, null, methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => As<T>(Invoke(type, null, methodName, args));
        public T GetStatic<T>(string fieldName) => As<T>(type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null));
        public void Dispose() { }
        public override string ToString() => "AndroidJavaObject(" + type.GetCustomAttribute<JavaClassAttribute>()?.name + ")";
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(null, FindClass(className)) { }
    }

    public struct jvalue
    {
        public bool z;
        public int i;
        public long j;
        public float f;
        public double d;
        public IntPtr l;
    }

    public static class AndroidJNIHelper
    {
        public static jvalue[] CreateJNIArgArray(object[] args) => args.Select(a => a switch
        {
            bool b => new jvalue { z = b },
            int n => new jvalue { i = n },
            long n => new jvalue { j = n },
            float n => new jvalue { f = n },
            double n => new jvalue { d = n },
            _ => new jvalue { l = AndroidJNI.Ref(a) },
        }).ToArray();

        public static void DeleteJNIArgArray(object[] args, jvalue[] jniArgs)
        {
            foreach (var v in jniArgs)
                if (v.l != IntPtr.Zero) AndroidJNI.DeleteLocalRef(v.l);
        }
    }

    /// <summary>Handles are indexes into a table of classes, methods and strings.</summary>
    public static class AndroidJNI
    {
        static readonly List<object> refs = new List<object> { null };

        internal static IntPtr Ref(object o)
        {
            refs.Add(o);
            return (IntPtr)(refs.Count - 1);
        }

        public static IntPtr FindClass(string name) => Ref(AndroidJavaObject.FindClass(name));

        public static void DeleteLocalRef(IntPtr obj) => refs[(int)obj] = null;

        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig)
        {
            var count = sig.Substring(1, sig.IndexOf(')') - 1).Replace("Ljava/lang/String;", "L").Length;
            return Ref(((Type)refs[(int)clazz]).GetMethods(BindingFlags.Public | BindingFlags.Static).First(m => m.Name == name && m.GetParameters().Length == count));
        }

        static object Call(IntPtr methodID, jvalue[] args)
        {
            var mi = (MethodInfo)refs[(int)methodID];
            var ps = mi.GetParameters();
            return mi.Invoke(null, args.Select((v, k) => ps[k].ParameterType switch
            {
                Type t when t == typeof(bool) => v.z,
                Type t when t == typeof(int) => v.i,
                Type t when t == typeof(long) => v.j,
                Type t when t == typeof(float) => v.f,
                Type t when t == typeof(double) => (object)v.d,
                _ => refs[(int)v.l],
            }).ToArray());
        }

        public static int CallStaticIntMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) => (int)Call(methodID, args);
        public static string CallStaticStringMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) => (string)Call(methodID, args);
        public static bool CallStaticBooleanMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) => (bool)Call(methodID, args);
        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) => Call(methodID, args);
    }
}
