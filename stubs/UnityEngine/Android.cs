/*
 * Stand-in for the Unity engine's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI,
 * AndroidJNIHelper). There is no Android device here: the scripts reach these only on a device,
 * and any call throws NotSupportedException.
 */
using System;

namespace UnityEngine
{
    public struct jvalue { }

    public class AndroidJavaObject
    {
        /// <summary>
        /// Unlike Unity, which builds a Java object here on an Android device, the constructor
        /// throws, so no instance exists and the instance methods are never reached.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { throw NoDevice(); }

        public void Call(string methodName, params object[] args) { throw NoDevice(); }
        public T Call<T>(string methodName, params object[] args) { throw NoDevice(); }
        public T CallStatic<T>(string methodName, params object[] args) { throw NoDevice(); }
        public IntPtr GetRawClass() { throw NoDevice(); }
        public IntPtr GetRawObject() { throw NoDevice(); }

        internal static Exception NoDevice() { return new NotSupportedException("There is no Android device to call."); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { throw AndroidJavaObject.NoDevice(); }
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw AndroidJavaObject.NoDevice(); }
        public static void DeleteLocalRef(IntPtr obj) { throw AndroidJavaObject.NoDevice(); }
    }

    public static class AndroidJNIHelper
    {
        public static jvalue[] CreateJNIArgArray(object[] args) { throw AndroidJavaObject.NoDevice(); }
        public static void DeleteJNIArgArray(object[] args, jvalue[] jniArgs) { throw AndroidJavaObject.NoDevice(); }
    }
}
