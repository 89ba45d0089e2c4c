/*
 * Static class whose only member, Build, has an empty body.
 */
using JetBrains.Annotations;
using UnityEngine;

public static class RoomBuilder
{
  public static void Build()
  {

  }
}
