/*
 * A class boxing one integer so holders can share and change it.
 */
using UnityEngine;

public class IntInfo
{
    public int Value;
}
