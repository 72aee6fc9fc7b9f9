/*
 * Forwards scene lifecycle callbacks from UtilsScene to a PlayMakerFSM on the scene's object. The
 * static constructor subscribes the three handlers. Init has an empty body, but calling it makes
 * that constructor run. Each handler sends a named event when an FSM component is present.
 */
using UnityEngine;

using System;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

public class RenrivanLinkUtilsSceneToPlayMaker
{
    static RenrivanLinkUtilsSceneToPlayMaker()
    {
        UtilsScene.onPreEnter += OnPreEnter;
        UtilsScene.onBeginLeave += OnBeginLeave;
        UtilsScene.onLeave += OnLeave;
    }

    public static void Init() {}

    static void OnPreEnter(UtilsScene scene)
    {
        PlayMakerFSM sceneFSM = scene.GetComponent<PlayMakerFSM>();
        if( sceneFSM )
        {
            // If the FSM has no active state name yet, OnEnter is not sent. It is written into the
            // FSM's QueuedEvent string variable instead, when that variable exists. The
            // AllUtilsLoadSceneDone broadcast below runs whether or not an FSM was found.
            if( !String.IsNullOrEmpty( sceneFSM.ActiveStateName ) ) sceneFSM.SendEvent( "OnEnter" );
            else
            {
                FsmString queuedEvent = sceneFSM.FsmVariables.GetFsmString("QueuedEvent");
                if( queuedEvent != null ) queuedEvent.Value = "OnEnter";
            }
        }
        PlayMakerFSM.BroadcastEvent("AllUtilsLoadSceneDone");
    }

    static void OnBeginLeave(UtilsScene scene)
    {
        PlayMakerFSM sceneFSM = scene.GetComponent<PlayMakerFSM>();
        if( sceneFSM ) sceneFSM.SendEvent( "OnBeginLeave" );
    }

    static void OnLeave(UtilsScene scene)
    {
        PlayMakerFSM sceneFSM = scene.GetComponent<PlayMakerFSM>();
        if( sceneFSM ) sceneFSM.SendEvent( "OnLeave" );
    }
}
