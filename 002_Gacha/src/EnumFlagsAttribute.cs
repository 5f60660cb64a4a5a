/*
 * Empty marker attribute derived from Unity's PropertyAttribute, with no members.
 */
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute { }
