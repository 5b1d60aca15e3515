/*
 * Wraps the Android singleton of the Answers Java class, fetched once in the constructor, and logs
 * events by calling a named Java method with the event's wrapped Java object.
 */
using UnityEngine;

namespace Fabric.Answers.Internal
{
    internal class AnswersSharedInstanceJavaObject
    {

        private AndroidJavaObject javaObject;

        public AnswersSharedInstanceJavaObject()
        {
            AndroidJavaClass answersClass = new AndroidJavaClass("com.crashlytics.android.answers.Answers");
            javaObject = answersClass.CallStatic<AndroidJavaObject>("getInstance");
        }

        public void Log(string methodName, AnswersEventInstanceJavaObject eventInstance)
        {
            javaObject.Call(methodName, new object[] { eventInstance.javaObject });
        }
    }
}
