/*
 * Holds a story's id, title and subtitle; the strings start empty.
 */
using UnityEngine;


public class StoryParam
{
  public int id;
  public string title = string.Empty;
  public string subtitle = string.Empty;


}
