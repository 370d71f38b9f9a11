/*
 * Stores stories in a static dictionary that UpdateParam fills one at a time from raw id, title,
 * subtitle and content values. ResetData drops every entry by swapping in a new dictionary, and
 * IsLoaded reports whether an id is present. ID falls back to the id-0 story, or returns null when
 * there is none.
 */
using UnityEngine;
using System.Collections.Generic;
using Unlight;


namespace Unlight.Models
{
  public class Story : BaseModel
  {
    static private Dictionary<int, Story> __stories = new Dictionary<int, Story>();

    private int id;
    private string title = string.Empty;
    private string subtitle = string.Empty;
    private string content = string.Empty;


    public Story()
    {
    }

    public int Id
    {
      get { return id; }
    }

    public string Title
    {
      get { return title; }
    }

    public string Subtitle
    {
      get { return subtitle; }
    }

    public string Content
    {
      get { return content; }
    }

    public static Story ID(int id)
    {
      if (__stories.ContainsKey(id))
      {
        return __stories[id];
      }

      if (__stories.ContainsKey(0))
      {
        return __stories[0];
      }
      return null;
    }

    public static void ResetData()
    {
      __stories = new Dictionary<int, Story>();
    }
    
    public static void UpdateParam(int i, string t, string sb, string c)
    {
      Debugger.LogGreen(i, t, sb);
      if (!__stories.ContainsKey(i))
      {
        __stories[i] = new Story();
      }
      // The fields are set after the lookup, so repeated calls for an id update one shared Story
      // object.
      __stories[i].id = i;
      __stories[i].title = t;
      __stories[i].subtitle = sb;
      __stories[i].content = c;
    }
    
    // データが存在しているかどうか
    public static bool IsLoaded(int i)
    {
      return __stories.ContainsKey(i);
    }
  }
}
