/*
 * An Enemy subtype that declares no members of its own.
 */
using UnityEngine;

public class Runner : Enemy
{
}
