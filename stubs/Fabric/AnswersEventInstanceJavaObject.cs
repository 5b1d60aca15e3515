// Stand-in for Fabric Answers' internal event wrapper: holds the Java event object (never made here: no Java VM).
using UnityEngine;

namespace Fabric.Answers.Internal
{
    internal class AnswersEventInstanceJavaObject
    {
#pragma warning disable 0649
        public AndroidJavaObject javaObject;
#pragma warning restore 0649
    }
}
