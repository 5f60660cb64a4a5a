/*
 * Holds a list of bullet components and a random-shot flag set on the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleBullets : MonoBehaviour {
  public List<BattleBulletBase> BulletsList;
  public bool EnableRndShot;
}
