/*
 * Holds server address strings that other components build request URLs from.
 */
using UnityEngine;

public class Servers : MonoBehaviour
{
    public string server;
    public string Basic = "http://203.0.113.10";
    public string[] list = new string[1];
}
