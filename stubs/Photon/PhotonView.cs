// Stand-in for Photon PUN classic (PhotonView, Photon.MonoBehaviour): networked object ids, ownership, RPCs.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView m_PhotonView;

        public PhotonView photonView
        {
            get
            {
                if (m_PhotonView == null)
                {
                    m_PhotonView = GetComponent<PhotonView>();
                }
                return m_PhotonView;
            }
        }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    private static readonly Dictionary<int, PhotonView> s_Views = new Dictionary<int, PhotonView>();
    // Views that have taken their identity; a PhotonNetwork clone is not in here until it does.
    private static readonly HashSet<object> s_Known = new HashSet<object>(ReferenceEqualityComparer.Instance);
    private static readonly Dictionary<Type, MethodInfo[]> s_RpcMethods = new Dictionary<Type, MethodInfo[]>();

    private int m_ViewID;
    internal int m_OwnerId;
    internal int m_CreatorId;
    private object[] m_InstantiationData;
    internal bool m_Instantiated;
    internal bool m_Removed;

    // Scene views get their id from the host (1..999); PhotonNetwork assigns the others.
    public int viewID
    {
        get
        {
            Claim();
            return m_ViewID;
        }
        set
        {
            s_Known.Add(this);
            SetID(value);
        }
    }

    public int ownerId
    {
        get
        {
            Claim();
            return m_OwnerId;
        }
    }

    public PhotonPlayer owner => PhotonPlayer.Find(ownerId);

    // Owned by the local player, or the owner is not in the room and the local player is master.
    public bool isMine => ownerId == PhotonNetwork.player.ID || (owner == null && PhotonNetwork.isMasterClient);

    public object[] instantiationData
    {
        get
        {
            Claim();
            return m_InstantiationData;
        }
    }

    private void Awake()
    {
        Claim();
    }

    // A clone being made by PhotonNetwork.Instantiate takes its id, owner and data here: from its own
    // Awake, or earlier if another component's Awake reads them first.
    internal void Claim()
    {
        if (!s_Known.Add(this))
        {
            return;
        }
        PhotonNetwork.Instantiation pending = PhotonNetwork.s_Instantiating;
        if (pending != null)
        {
            m_Instantiated = true;
            m_Removed = false;
            m_CreatorId = pending.Creator;
            m_OwnerId = pending.Creator;
            m_InstantiationData = pending.Data;
            SetID(PhotonNetwork.AllocateViewID(pending.Creator));
        }
    }

    private void SetID(int id)
    {
        PhotonView old;
        if (s_Views.TryGetValue(m_ViewID, out old) && ReferenceEquals(old, this))
        {
            s_Views.Remove(m_ViewID);
        }
        m_ViewID = id;
        if (id == 0)
        {
            return;
        }
        // When the id is already held by another view, this stub logs PUN's duplicate message but
        // only replaces the table entry. PUN also removes the old view's game object, which stays
        // alive here.
        if (s_Views.TryGetValue(id, out old) && old != null && !ReferenceEquals(old, this))
        {
            Debug.LogError("PhotonView ID duplicate found: " + id + ". New: " + name + " old: " + old.name + ". Destroying old entry, adding new.");
        }
        s_Views[id] = this;
    }

    internal void Unregister()
    {
        PhotonView old;
        if (s_Views.TryGetValue(m_ViewID, out old) && ReferenceEquals(old, this))
        {
            s_Views.Remove(m_ViewID);
        }
    }

    internal override void EngineDestroyed()
    {
        Unregister();
        s_Known.Remove(this);
    }

    internal static List<PhotonView> All() => new List<PhotonView>(s_Views.Values);

    internal static bool IsUsed(int id)
    {
        PhotonView view;
        return s_Views.TryGetValue(id, out view) && view != null;
    }

    public static PhotonView Find(int viewID)
    {
        PhotonView view;
        return s_Views.TryGetValue(viewID, out view) && view != null ? view : null;
    }

    public void TransferOwnership(PhotonPlayer newOwner)
    {
        PhotonPlayer oldOwner = owner;
        m_OwnerId = newOwner.ID;
        PhotonNetwork.Later(0f, () => PhotonNetwork.Send("OnOwnershipTransfered", new object[] { this, newOwner, oldOwner }));
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, null, false, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, PhotonTargets.All, targetPlayer, true, parameters);
    }

    // Calls every [PunRPC] method of that name, on all MonoBehaviours of this object, whose parameters
    // fit the arguments (plus a trailing PhotonMessageInfo if declared). Exceptions reach the caller.
    internal void Execute(string methodName, object[] args, PhotonPlayer sender, double timestamp)
    {
        args = args ?? new object[0];
        bool named = false;
        bool called = false;
        foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>())
        {
            foreach (MethodInfo method in RpcMethods(behaviour.GetType()))
            {
                if (method.Name != methodName)
                {
                    continue;
                }
                named = true;
                ParameterInfo[] ps = method.GetParameters();
                object[] callArgs = null;
                if (ps.Length == args.Length && Fits(ps, args, args.Length))
                {
                    callArgs = args;
                }
                else if (ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo) && Fits(ps, args, args.Length))
                {
                    callArgs = new object[args.Length + 1];
                    args.CopyTo(callArgs, 0);
                    callArgs[args.Length] = new PhotonMessageInfo(sender, timestamp, this);
                }
                if (callArgs == null)
                {
                    continue;
                }
                called = true;
                try
                {
                    method.Invoke(behaviour, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                }
            }
        }
        if (!named)
        {
            Debug.LogError("PhotonView with ID " + m_ViewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + ArgTypes(args));
        }
        else if (!called)
        {
            Debug.LogError("PhotonView with ID " + m_ViewID + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s): " + ArgTypes(args));
        }
    }

    private static MethodInfo[] RpcMethods(Type type)
    {
        MethodInfo[] methods;
        if (!s_RpcMethods.TryGetValue(type, out methods))
        {
            List<MethodInfo> list = new List<MethodInfo>();
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.IsDefined(typeof(PunRPC), true))
                {
                    list.Add(m);
                }
            }
            methods = list.ToArray();
            s_RpcMethods[type] = methods;
        }
        return methods;
    }

    // As PUN checks: null fits a reference type, an enum takes its underlying type.
    private static bool Fits(ParameterInfo[] ps, object[] args, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Type type = ps[i].ParameterType;
            object arg = args[i];
            if (arg == null ? type.IsValueType : !type.IsInstanceOfType(arg) && !(type.IsEnum && Enum.GetUnderlyingType(type) == arg.GetType()))
            {
                return false;
            }
        }
        return true;
    }

    private static string ArgTypes(object[] args) => string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a.GetType().Name));
}
