/*
 * A ScrollView that reports every scroll-offset change to a replaceable delegate and can be
 * switched off so it neither intercepts nor handles touches. Each constructor sets
 * ScrollEventHandler to an empty lambda, so OnScrollChanged can call it without a null check.
 * Assigning null to it later would make the next scroll throw. The touch overrides read
 * enableScrolling on every event, so setEnableScrolling takes effect on the next touch.
 */
using System;
using Android.Content;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using Android.Views;
using EventArgs = System.EventArgs;

namespace brasaren
{
	public class UsefulScrollView : ScrollView
	{
		public UsefulScrollView (Context context) :
			base (context)
		{
			// A no-op default lets OnScrollChanged invoke the delegate without a null check.
			ScrollEventHandler = (sender, e) => { };
		}

		public UsefulScrollView (Context context, IAttributeSet attrs) :
			base (context, attrs)
		{
			ScrollEventHandler = (sender, e) => { };
		}

		public UsefulScrollView (Context context, IAttributeSet attrs, int defStyle) :
			base (context, attrs, defStyle)
		{
			ScrollEventHandler = (sender, e) => { };
		}

		public event EventHandler<UsefulScrollEventArgs> test;

		public EventHandler<UsefulScrollEventArgs> ScrollEventHandler { get; set; }

		public bool isEnableScrolling() { return enableScrolling; }
		public void setEnableScrolling(bool enableScrolling) { this.enableScrolling = enableScrolling; }

		protected override void OnScrollChanged (int l, int t, int oldl, int oldt)
		{
			// The delegate runs before the base handling, with the new and old offsets copied into
			// fresh args.
			ScrollEventHandler (
				this, new UsefulScrollEventArgs () {
					l = l,
					t = t,
					oldl = oldl,
					oldt = oldt
				});
			
			base.OnScrollChanged (l, t, oldl, oldt);
		}

		private bool enableScrolling = true;

		public override bool OnInterceptTouchEvent (MotionEvent ev)
		{
			// When scrolling is disabled this returns false without asking the base, so touches
			// pass through to child views.
			return isEnableScrolling() && base.OnInterceptTouchEvent (ev);
		}

		public override bool OnTouchEvent (MotionEvent e)
		{
			// Returning false when disabled means this view neither consumes the touch nor starts
			// a drag.
			return isEnableScrolling() && base.OnTouchEvent (e);
		}

		protected override void OnDraw (Canvas canvas)
		{
		}

		/// <summary>
		/// The args hold the four values passed to OnScrollChanged under the same names.
		/// </summary>
		public class UsefulScrollEventArgs : EventArgs {
			public int l {
				get;
				set;
			}
			public int t {
				get;
				set;
			}
			public int oldl {
				get;
				set;
			}
			public int oldt {
				get;
				set;
			}
		}
		
	}
}
