/*
 * Singleton behaviour for IAPWrapper that adds no members of its own.
 */
using UnityEngine;

public class IAPWrapper : SingletonBehaviour<IAPWrapper>
{

}
