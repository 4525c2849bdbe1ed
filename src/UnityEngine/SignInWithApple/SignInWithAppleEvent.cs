/*
 * Serializable UnityEvent carrying SignInWithApple.CallbackArgs, so handlers can be wired in the
 * Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.SignInWithApple
{
    [System.Serializable]
    public class SignInWithAppleEvent : UnityEvent<SignInWithApple.CallbackArgs> { }
}
