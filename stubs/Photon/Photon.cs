// Stand-in for Photon PUN, the game's network service: one client's side in one process. A view
// knows whether it is this client's, RPCs to all run the [PunRPC] method on the view's own
// object, streams carry what was sent in order, and the local player keeps a score and a team.
// The host plays the network: it serializes views into streams and hands them to remote copies.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }

    public class PunBehaviour : MonoBehaviour { }
}

public class PunRPC : Attribute { }

public enum PhotonTargets { All }

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public struct PhotonMessageInfo
{
    public double timestamp;
}

public class PunTeams
{
    public enum Team : byte { none, red, blue }
}

public class PhotonPlayer
{
    int m_score;

    public PunTeams.Team team { get; private set; }

    public void AddScore(int scoreToAdd) { m_score += scoreToAdd; }
    public int GetScore() { return m_score; }
    public void SetScore(int newScore) { m_score = newScore; }
    public void SetTeam(PunTeams.Team team) { this.team = team; }
}

public static class PhotonNetwork
{
    public static PhotonPlayer player = new PhotonPlayer();
    public static bool connected;

    public static void Disconnect()
    {
        connected = false;
        EngineHost.Log("photon: disconnected");
    }
}

public class PhotonStream
{
    readonly List<object> m_data;
    int m_read;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        m_data = incomingData == null ? new List<object>() : incomingData.ToList();
    }

    public bool isWriting { get; private set; }

    public void SendNext(object obj) { m_data.Add(obj); }
    public object ReceiveNext() { return m_data[m_read++]; }
    public object[] ToArray() { return m_data.ToArray(); }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public bool isMine;
    public PhotonPlayer owner;

    /// <summary>PhotonTargets.All: on this client the call lands on this view's own object.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        foreach (UnityEngine.MonoBehaviour b in GetComponents<UnityEngine.MonoBehaviour>())
        {
            var method = b.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.IsDefined(typeof(PunRPC), true));
            if (method != null) method.Invoke(b, parameters);
        }
    }

    /// <summary>What the network does each send: every observer of the view writes into the
    /// stream or reads from it.</summary>
    public void SerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        foreach (IPunObservable observer in GetComponents<IPunObservable>()) observer.OnPhotonSerializeView(stream, info);
    }
}
