/*
 * Turns server replies and request failures into one SwarmBaseResult event that carries the
 * package id. Successful "Auth" and "AddPoints" replies are unpacked into a SwarmResult, and
 * failures are logged and reported with a null result. Init only sets a static flag, which
 * IsInitialized reports.
 */
using UnityEngine;

public class CN_WebServerManager : NonMonoSingleton<CN_WebServerManager> {

    /// <summary>
    /// The flag is static, so Init takes effect only on its first call, however the instance is
    /// reached.
    /// </summary>
    static bool _IsInitialized = false;

    /// <summary>
    /// The empty default delegate lets the event be raised safely when nothing has subscribed.
    /// </summary>
    public static event System.Action<SwarmBaseResult> PackageReceived = delegate { };

    public void Init() {
        if (_IsInitialized)
            return;

        _IsInitialized = true;
        
    }

    public static bool IsInitialized {
        get {
            return _IsInitialized;
        }
    }

    public static void HandleResponce(CN_BaseServerPackage pack) {

        SwarmResult result = null;

        // Ids other than "Auth" and "AddPoints" leave the result null, and the event is still raised.
        switch (pack.Id) {

            // Both cases read the same four fields: "id" and "name" as strings, "level" and
            // "points" as ints.
            case "Auth": {
                    result = new SwarmResult(pack.GetDataField<string>("id"),
                        pack.GetDataField<string>("name"),
                        pack.GetDataField<int>("level"),
                        pack.GetDataField<int>("points"));

                    break;
                }

            case "AddPoints": {
                    result = new SwarmResult(pack.GetDataField<string>("id"),
                        pack.GetDataField<string>("name"),
                        pack.GetDataField<int>("level"),
                        pack.GetDataField<int>("points"));

                    break;
                }
         
        }


        // The event is raised for every response, so subscribers must check the result for null
        // before using it.
        PackageReceived(new SwarmBaseResult(pack.Id, result));

    }

    public static void HandlePackageError(WS_RequestResult RequestResult) {

        Debug.LogError("CN_WebServer Log: Package " + RequestResult.Package.Id + " Failed");

        // A failure is reported under the failed package's id with a null result.
        PackageReceived(new SwarmBaseResult(RequestResult.Package.Id, null));

    }


}
