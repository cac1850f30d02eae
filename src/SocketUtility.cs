/*
 * ProcessSocket accepts a socket GameObject, and its body performs no action.
 */
using UnityEngine;

internal static class SocketUtility
{
    public static void ProcessSocket(GameObject socket)
    {
    }
}
