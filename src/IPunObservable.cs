/// <summary>
/// A PunBehaviour that implements IPunObservable will be picked up to write and read updates from the server.
/// </summary>
/// \ingroup publicApi
public interface IPunObservable
{

    /// <summary>Called by PUN several times per second, so that your script can write and read synchronization data for the PhotonView.</summary>
    /// <remarks>
    /// This method will be called in scripts that are assigned as Observed component of a PhotonView.<br/>
    /// PhotonNetwork.SerializationRate affects how often this method is called.<br/>
    /// PhotonNetwork.sendInterval affects how often packages are sent by this client.<br/>
    /// 
    /// Implementing this method, you can customize which data a PhotonView regularly synchronizes.
    /// Your code defines what is being sent (content) and how your data is used by receiving clients.
    /// 
    /// Unlike other callbacks, <i>OnPhotonSerializeView only gets called when it is assigned to a PhotonView</i> as PhotonView.observed script.
    /// 
    /// To make use of this method, the PhotonStream is essential. It will be in "writing" mode" on the client that controls a PhotonView
    /// (PhotonStream.isWriting == true) and in "reading mode" on the remote clients that just receive that the controlling client sends.
    /// 
    /// If you skip writing any value into the stream, PUN will skip the update. Used carefully, this can conserve bandwidth and messages, which
    /// can also be useful for aail GPRS connections.
    /// 
    /// The value of PhotonStream.isWriting is true for the owner of a PhotonView (controller of the object).<br/>
    /// PUN owners send data with a specific frequency (PhotonNetwork.sendInterval) and
    /// semi-transparently, the intermediate "steps" are with the interval defined by
    /// PhotonNetwork.SerializationRate.
    /// 
    /// The same is not true for remote clients that also called PhotonView.ObserveUpdate! <br/>
    /// They will receive a steady stream of messages with values written earlier. <br/>
    /// 
    /// <pre>
    /// void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    /// {
    ///   Vector3 pos;
    ///   if (stream.isWriting)
    ///   {
    ///       pos = transform.localPosition;
    ///       stream.Serialize(ref pos);
    ///   }
    ///   else
    ///   {
    ///       stream.Serialize(ref pos);
    ///       transform.localPosition = pos;
    ///   }
    /// }
    /// </pre>
    /// </remarks>
    /// <param name="stream">Write or Read synchronization data to this stream. Use PhotonStream.isWriting to check your mode.</param>
    /// <param name="info">Some details about the sender and when this packet/message arrived here.</param>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
