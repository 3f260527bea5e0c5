using System;
using System.Collections.Generic;
using UnityEngine;

public class Void
{
}

public static class JniHelper
{
#if UNITY_ANDROID
    public static T CallJniStaticMethod<T>(string className, string methodName, params object[] vs)
    {
        return (T)call_jni_static_method<T>(className, methodName, vs);
    }
#endif

    private static readonly Dictionary<Type, string> ClassSig = new Dictionary<Type, string>
    {
        // Primitive types
        {typeof(string), "Ljava/lang/String;"},
        {typeof(bool), "Z"},
        {typeof(byte), "B"},
        {typeof(char), "C"},
        {typeof(short), "S"},
        {typeof(int), "I"},
        {typeof(long), "J"},
        {typeof(float), "F"},
        {typeof(double), "D"},
        {typeof(Array), "["},
        // Special types
        {typeof(Void), "V"},
        {typeof(void), "V"},
    };
#if UNITY_ANDROID
    private static object call_jni_static_method<T>(string className, string methodName, params object[] vs)
    {
        IntPtr clazz = AndroidJNI.FindClass(className);
        string sig = "(";
        foreach (var p in vs)
            sig += ClassSig[p.GetType()];
        sig = sig + ")" + ClassSig[typeof(T)];
        Debug.Log(string.Format("FadBridge: call_jni_static_method: {0}/{1} :{2}", className, methodName, sig));
        IntPtr methodID = AndroidJNI.GetStaticMethodID(clazz, methodName, sig);
        jvalue[] args = AndroidJNIHelper.CreateJNIArgArray(vs);
        try
        {
            if (typeof(T) == typeof(Int32))
            {
                return AndroidJNI.CallStaticIntMethod(clazz, methodID, args);
            }
            if (typeof(T) == typeof(Void))
            {
                AndroidJNI.CallStaticVoidMethod(clazz, methodID, args);
                return null;
            }
            if (typeof(T) == typeof(string))
            {
                return AndroidJNI.CallStaticStringMethod(clazz, methodID, args);
            }
            if (typeof(T) == typeof(bool))
            {
                return AndroidJNI.CallStaticBooleanMethod(clazz, methodID, args);
            }
            return null;
        }
        finally
        {
            AndroidJNIHelper.DeleteJNIArgArray(vs, args);
            AndroidJNI.DeleteLocalRef(clazz);
        }
    }
#endif
}
