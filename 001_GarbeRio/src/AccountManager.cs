/*
 * Stores a player nickname behind an abstract account type whose subclasses decide how a nick
 * change is applied. The local account overwrites the stored nick, and the Unity component holds a
 * single active account reference.
 */
using System;
using UnityEngine;
using GarbeRio.GameEngine;

public abstract class Account
{
    protected string playerNick;

    public Account(String aPlayerNick)
    {
        playerNick = aPlayerNick;
    }

    public abstract void changeNick(String newNick);
}

public class LocalAccount : Account
{
    public LocalAccount(String aPlayerNick) : base(aPlayerNick) { }
    
    public override void changeNick(String newNick)
    {
        playerNick = newNick;
    }
}

public class RemoteAccount : Account
{
    public RemoteAccount(String aAccountName, String aPlayerNick) : base(aPlayerNick) { }

    public override void changeNick(String newNick)
    {
    }
}

public class AccountManager : MonoBehaviour
{
    private Account activeAccount;

    private void Start()
    {
    }

    private void Update()
    {
    }
}
