/*
 * Drives Moving directly, using the primary screen's size and a 40 by 20 item, and calls MoveIt in
 * loops. Bounce and Pan are checked for step sizes and edge ranges, Center for a fixed point, Loop
 * for a bounded path that keeps moving, and Random for a delayed jump into the area.
 */
namespace ScreenSaver.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Threading;
	using Xunit;
	
	public class MotionTests
	{
		private static readonly Size Item = new Size(40, 20);
		private static readonly Point Start = new Point(100, 100);
		
		private static Moving Make(MotionType motion, Point start, int boost)
		{
			// The area is the machine's real primary screen, so the checked ranges depend on its
			// display.
			return new Moving(start, boost, motion, ScreenSaver.GetBounds().Size, Item);
		}
		
		[Theory]
		[InlineData(MotionType.Bounce)]
		[InlineData(MotionType.Pan)]
		public void BounceAndPanStepAndTurnBackAtTheEdges(MotionType motion)
		{
			Size area = ScreenSaver.GetBounds().Size;
			Moving moving = Make(motion, Start, 10);
			Point last = Start;
			for (int i = 0; i < 3000; i++)
			{
				Point next = moving.MoveIt();
				// Each step is the boost, 10, or twice it, 20.
				Assert.Contains(Math.Abs(next.X-last.X), new[] { 10, 20 });
				if (motion == MotionType.Pan)
				{
					Assert.Equal(Start.Y, next.Y);
				}
				else
				{
					Assert.Contains(Math.Abs(next.Y-last.Y), new[] { 10, 20 });
				}
				// Past an edge it turns back, so it strays at most a few steps beyond.
				Assert.InRange(next.X, -60, area.Width-Item.Width+60);
				Assert.InRange(next.Y, -60, area.Height-Item.Height+60);
				last = next;
			}
		}
		
		[Fact]
		public void CenterStaysAtItsStart()
		{
			Moving moving = Make(MotionType.Center, Start, 10);
			for (int i = 0; i < 10; i++)
			{
				Assert.Equal(Start, moving.MoveIt());
			}
		}
		
		[Fact]
		public void LoopStaysAroundTheCentreAndStillMovesAfterAThousandTurns()
		{
			Size area = ScreenSaver.GetBounds().Size;
			// Boost 1000000 is 10000 turns a second: 1000 turns pass in 0.1 s.
			Moving moving = Make(MotionType.Loop, Start, 1000000);
			// Loop is timed, so sleeping 150 ms lets more than 1000 turns pass before the first
			// call.
			Thread.Sleep(150);
			HashSet<Point> seen = new HashSet<Point>();
			for (int i = 0; i < 50; i++)
			{
				Point next = moving.MoveIt();
				Assert.InRange(next.X, 0, area.Width-Item.Width);
				Assert.InRange(next.Y, 0, area.Height-Item.Height);
				seen.Add(next);
				Thread.Sleep(2);
			}
			// More than 10 distinct points among 50 calls shows the position still changes.
			Assert.True(seen.Count > 10, seen.Count + " places");
		}
		
		[Fact]
		public void RandomJumpsInsideTheAreaWhenCountReachesAThousand()
		{
			Size area = ScreenSaver.GetBounds().Size;
			Point outside = new Point(-100, -100);
			Moving moving = Make(MotionType.Random, outside, 10);
			// Calls 1 to 99 leave the item at its start. The 100th call jumps.
			for (int i = 1; i < 100; i++)
			{
				Assert.Equal(outside, moving.MoveIt());
			}
			Point jump = moving.MoveIt();
			// On a 1920-wide screen, X must lie in 0..1879.
			Assert.InRange(jump.X, 0, area.Width-Item.Width-1);
			Assert.InRange(jump.Y, 0, area.Height-Item.Height-1);
		}
	}
}
