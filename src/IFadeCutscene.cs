/*
 * Declares a cutscene fade interface that adds nothing to UserInterface.
 */
using UnityEngine;

public class IFadeCutscene : UserInterface 
{
}
