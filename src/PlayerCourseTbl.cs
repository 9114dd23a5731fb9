/*
 * String constants naming the playerCourse table and four of its keys.
 */
using System.Security;
using UnityEngine;

public class PlayerCourseTbl
{
    public const string tblName="playerCourse";
    public const string level="level";
    public const string desp="desp";
    public const string atlas="atlas";
    public const string icon="icon";
}
