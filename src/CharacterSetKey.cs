/*
 * Wraps a string key as a serializable Keyword, converting implicitly to and from string.
 */
using UnityEngine;
using HeavyDutyInspector;

[System.Serializable]
public class CharacterSetKey : Keyword
{
  public CharacterSetKey()
  { }
  private CharacterSetKey(string key) : base(key) { }
  public static implicit operator string(CharacterSetKey word)
  {
    return word._key;
  }
  public static implicit operator CharacterSetKey(string key)
  {
    return new CharacterSetKey(key);
  }
}
