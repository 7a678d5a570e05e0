/*
 * Holds one static splash window that callers assign, show and close. Both calls do nothing while
 * no window is assigned, and closing also disposes the window if it implements IDisposable.
 */
using System;
using System.Windows;

namespace SplashDemo
{
  public static class Splasher
  {
    static Window mSplash;


    public static Window Splash
    {
      get { return mSplash; }
      set { mSplash = value; }
    }

    public static void ShowSplash()
    {
      if (mSplash != null)
      {
        mSplash.Show();
      }

    }


    public static void CloseSplash()
    {
      if (mSplash != null)
      {
        mSplash.Close();
        if (mSplash is IDisposable)
         (mSplash as IDisposable).Dispose();

        
      }
    }
  }
}
