/*
 * JSON shape of the server status reply. DataLoader treats status true as the server being
 * unavailable.
 */
using System;

[Serializable]
public class ResponceServerStatus
{
    public bool status;
}
