/*
 * Base for outgoing server requests: each package carries an id and a creation timestamp, and
 * subclasses supply the payload through GenerateData. Send hands the package to the shared
 * CN_WebServer instance.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class CN_BasePackage {

    string _Id = "";
    int _TimeStamp=0;

    public abstract Dictionary<string, object> GenerateData();

    public CN_BasePackage(string id) {
        _Id = id;
        // The timestamp is taken once, at construction, so it records when the package was built
        // rather than when it was sent.
        _TimeStamp = CN_WebServer.CurrentTimeStamp;
    }

    public string Id {
        get {
            return _Id;
        }
    }

    public int TimeStamp {
        get {
            return _TimeStamp;
        }
    }

    /// <summary>
    /// Subclasses override this and AuthenticationRequired to change the defaults of 10 and true.
    /// </summary>
    public virtual int Timeout {
        get {
            return 10;
        }
    }

    public virtual bool AuthenticationRequired {
        get {
            return true;
        }
    }


    public virtual void Send() {
        CN_WebServer.Instance.Send(this);
    }
}
