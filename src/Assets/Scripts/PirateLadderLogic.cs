/*
 * MonoBehaviour carrying a single internal onladder flag and no behaviour.
 */
using UnityEngine;

public class PirateLadderLogic : MonoBehaviour
{
	internal bool onladder;
}
