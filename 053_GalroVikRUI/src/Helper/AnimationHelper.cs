/*
 * Builds a short horizontal shake for a window: the returned storyboard moves Window.Left 15
 * pixels to the right, then springs it back with an elastic ease. The caller has to start the
 * storyboard.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace GalroVik.RUI.Helper;

public static class AnimationHelper
{
    public static Storyboard GetRessortAnimation(Window window)
    {
        double left1 = window.RestoreBounds.Left;
        DoubleAnimation keyFrame1 = new DoubleAnimation(left1, left1 + 15.0, new Duration(new TimeSpan(0, 0, 0, 0, 50)))
        {
            AutoReverse = false,
            RepeatBehavior = new RepeatBehavior(1.0),
            FillBehavior = FillBehavior.HoldEnd
        };
        // This animation starts at 50 ms and ends at 500 ms. With Left at 100, the first animation
        // moves it from 100 to 115, and this one brings it back toward 100 with three
        // oscillations. Because of FillBehavior.Stop, Left returns to its non-animated value when
        // this animation ends.
        DoubleAnimation keyFrame2 = new DoubleAnimation(left1 + 15.0, left1, new Duration(new TimeSpan(0, 0, 0, 0, 450)))
        {
            AutoReverse = false,
            RepeatBehavior = new RepeatBehavior(1.0),
            FillBehavior = FillBehavior.Stop,
            EasingFunction = new ElasticEase() { Oscillations = 3, EasingMode = EasingMode.EaseOut, Springiness = 0.0}
        };;
        keyFrame2.BeginTime = new TimeSpan?(keyFrame1.Duration.TimeSpan);
        Storyboard.SetTarget((DependencyObject) keyFrame1, (DependencyObject) window);
        Storyboard.SetTargetProperty((DependencyObject) keyFrame1, new PropertyPath("(Window.Left)"));
        Storyboard.SetTarget((DependencyObject) keyFrame2, (DependencyObject) window);
        Storyboard.SetTargetProperty((DependencyObject) keyFrame2, new PropertyPath("(Window.Left)"));
        return new Storyboard() { Children = {(Timeline) keyFrame1, (Timeline) keyFrame2 }};
    }
}
