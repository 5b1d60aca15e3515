// Stand-in for the Android runtime-permissions plugin (AndroidPermission, PermissionsHandler): no such plugin here,
// so every request is answered "not granted".
using System;

public enum AndroidPermission
{
    ACCESS_FINE_LOCATION,
    ACCESS_COARSE_LOCATION,
    WRITE_EXTERNAL_STORAGE,
    CAMERA,
    RECORD_AUDIO
}

public class PermissionsHandler
{
    private static PermissionsHandler m_Instance;

    public static PermissionsHandler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new PermissionsHandler();
            }
            return m_Instance;
        }
    }

    public void RequestPermissions(AndroidPermission[] permissions, Action<bool> callback)
    {
        if (callback != null)
        {
            callback(false);
        }
    }
}
