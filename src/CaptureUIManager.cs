/*
 * A UIManager subclass that adds no members and keeps every inherited behaviour.
 */
using UnityEngine;

public class CaptureUIManager : UIManager {


}
