/*
 * Closes a dialog: it runs the optional closeDelegate callback first and then destroys the
 * dialog's game object.
 */
using UnityEngine;

public class Dialog : MonoBehaviour 
{
    public delegate void OnClose();
    public OnClose closeDelegate;

    public void Close()
    {
        if (closeDelegate!=null)
        {
            closeDelegate();
        }

        Destroy(gameObject);
    }
}
