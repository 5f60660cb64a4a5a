/*
 * Checks through Android JNI whether an app with a given package name is installed. IsInstall maps
 * an App value to a package name and passes it to CheckInstalledPackage, which walks the
 * PackageManager's installed-application list and reads each entry through GetPackageName.
 */
using UnityEngine;

public class AppInstallInfo
{
    public enum App{
        Line,
    }

    public static bool CheckInstalledPackage( string packageName ){
        
        // Empty or null names return false before any JNI work; an App value with no case in
        // IsInstall arrives here as an empty string.
        if( packageName == string.Empty || packageName == null ){
            return false;
        }

        bool isInstalled = false;
        AndroidJNI.AttachCurrentThread();
        // Local references made below are released by the PopLocalFrame in finally.
        AndroidJNI.PushLocalFrame( 0 );
        try
        {
            using( AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer" ) )
            using( AndroidJavaObject currentActivity = ajc.GetStatic< AndroidJavaObject >("currentActivity") )
            using( AndroidJavaObject pm = currentActivity.Call< AndroidJavaObject >( "getPackageManager" ) )
            using( AndroidJavaObject appInfoList = pm.Call< AndroidJavaObject >( "getInstalledApplications" , 0 ) )
            {
                int appCount = appInfoList.Call< int >("size");
                // Walks the Java List by index up to its size and stops at the first exact,
                // case-sensitive match.
                for( int i = 0;i < appCount;i++ )
                {
                    string appPackage = GetPackageName( appInfoList , i );
                    if( !string.IsNullOrEmpty( appPackage ) && packageName.Equals( appPackage ) )
                    {
                        isInstalled = true;
                        break;
                    }
                }
            }
        }
        catch( System.Exception ex )
        {
            // Any Java or JNI failure is only logged, and the method then returns false.
            Debug.Log( ex.Message );
        }
        finally
        {
            AndroidJNI.PopLocalFrame( System.IntPtr.Zero );
        }
        return isInstalled;
    }

    /// <summary>
    /// Reads packageName of one list entry in its own local frame; a failed read yields an empty
    /// string, which the caller skips.
    /// </summary>
    static string GetPackageName( AndroidJavaObject joApplicationInfoList , int index )
    {
        string name = string.Empty;
        AndroidJNI.AttachCurrentThread();
        AndroidJNI.PushLocalFrame( 0 );
        try
        {
            using( AndroidJavaObject joApp = joApplicationInfoList.Call< AndroidJavaObject >( "get" , index ) )
            {
                name = joApp.Get< string >( "packageName" );
            }
        }
        catch( System.Exception )
        {
            return string.Empty;
        }
        finally
        {
            AndroidJNI.PopLocalFrame( System.IntPtr.Zero );
        }
        return name;
    }

    public static bool IsInstall( AppInstallInfo.App type )
    {
        string appUrl = string.Empty;
        switch( type )
        {
        case AppInstallInfo.App.Line:
            appUrl = "jp.naver.line.android";
            break;
        }
        return CheckInstalledPackage( appUrl );
    }
}
