// Stand-in for UnityEngine's Android Java bridge (AndroidJavaObject, AndroidJavaClass): there is no Java VM here.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal AndroidJavaObject()
        {
        }

        public void Call(string methodName, params object[] args)
        {
            throw new NotImplementedException("no Java VM");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw new NotImplementedException("no Java VM");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new NotImplementedException("no Java VM");
        }
    }
}
