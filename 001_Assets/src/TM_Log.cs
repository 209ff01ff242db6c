/*
 * Logging calls take a source object and an optional message. GetTypeString names the source:
 * "Unknown class" for null, the full name of a passed Type, otherwise the object's own type name.
 */
using UnityEngine;
using System;

using M4NetLib;

public class TM_Log
{
    public static void Trace(object vObject, object vMessage = null)
    {

    }

    public static void Warning(object vObject, object vMessage = null)
    {
    }

    public static void Error(object vObject, object vMessage = null)
    {

    }

    protected static string GetTypeString(object vObject)
    {
        return vObject == null ? "Unknown class" : vObject.GetType().IsSubclassOf(typeof(Type)) ? ((Type)vObject).FullName : vObject.GetType().FullName;
    }
}
