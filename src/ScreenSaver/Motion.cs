/*
 * Computes the next on-screen position of a moving object each time MoveIt is called, according to
 * one of several motion styles chosen at construction. Bounce and Pan step by Boost pixels per
 * call and reverse direction at the screen edges; Loop follows a time-based rose-like curve around
 * the screen centre; Random jumps to a new spot after enough calls. The position is kept between
 * calls, so each result builds on the previous one.
 */
namespace ScreenSaver
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
	public enum MotionType { Bounce, Pan, Center, Loop, Random }
	
	public class Moving
	{
		private int MoveX;
		private int MoveY;
		private int Boost;
		private long OriginalTicks;
		private long LastTicks;
		private MotionType Motion;
		private int MoverWidth;
		private int MoverHeight;
		private int Width;
		private int Height;
		private Point NewLocation;
		private Point Origin;
		private Random random;
		
		private double Theta;
		private double RX;
		private double RY;
		private double ThetaScale;
		private double CyclesPerSecond;
	private int Count;
		#region Methods
		
		public Moving (Point Start, int boost, MotionType motion, 
		               Size ScreenSize, Size MoverSize)
		{
			Boost = boost;
			MoveX = 1 ;
			MoveY = 1;
			NewLocation = Start;
			Motion = motion;
			MoverWidth = MoverSize.Width;
			MoverHeight = MoverSize.Height;
			Width = ScreenSaver.GetBounds().Width;
			Height = ScreenSaver.GetBounds().Height;
			random = new Random();
		    Theta = 0;
		    double TickFactor = 100000000;
		    // Boost also sets the Loop speed: ticks are 100 ns, so with TickFactor 10^8 a Boost of
		    // 10 gives 1 cycle and 2π*1*10^7/10^8 = 0.2π radians per second, one full turn every
		    // 10 seconds.
		    CyclesPerSecond = Boost/10.0 ;
		    OriginalTicks = DateTime.Now.Ticks;  
		    LastTicks = OriginalTicks;
		    ThetaScale =  2*Math.PI*CyclesPerSecond/TickFactor;
	    // Centre position and radii are chosen so that Origin plus or minus RX and RY still keeps
	    // the whole mover on screen.
	    Origin = new Point( ( Width - MoverWidth )/2 , ( Height - MoverHeight )/2 );
			RX = (Width-MoverWidth)/2;
			RY = (Height-MoverHeight)/2;
			Count = 0;

		}
		public Point MoveIt()
		{
			
			switch(Motion)
			{
				case MotionType.Bounce:
					NewLocation += new Size (Boost*MoveX, Boost*MoveY);
					BounceIt();
					break;
				case MotionType.Pan:
					NewLocation += new Size (Boost*MoveX, 0);
					BounceIt();
					break;
				case MotionType.Loop:
				  
					// Theta is computed from total elapsed time, not per call, so the speed does
					// not depend on how often MoveIt runs; after 1000 turns it is reset to keep
					// the value bounded.
					Theta = (DateTime.Now.Ticks-OriginalTicks)*ThetaScale;
				  if ( Theta > 1000*2*Math.PI )
				  {
				  	Theta = 0;
				  	OriginalTicks = DateTime.Now.Ticks;
					}
					// The cos(2.7θ) factor scales both coordinates by at most 1, so the point
					// stays within the RX by RY ellipse.
					double k = Math.Cos(2.7*Theta);
		double X =  RX*k*Math.Cos(Theta);
					double Y =  RY*k*Math.Sin(Theta);
				
					NewLocation = Origin + new Size((int)X, (int)Y);
				  
					break;
				case MotionType.Random:
					// A jump happens once Count reaches 1000, so with Boost 50 the mover stays
					// still for 19 calls and jumps on the 20th.
					Count += Boost;
					if ( Count >= 1000 )
					{
					NewLocation = new 
						Point(
						random.Next(0,Width-MoverWidth),
						random.Next(0,Height-MoverHeight));
					Count = 0;
					}
					break;
				// Center, and any other value, leaves the position unchanged.
				default :
				break;
			}
			
			return NewLocation;
		}
		
		/// <summary>
		/// Only the first edge condition that holds is handled on each call, because of the else-if
		/// chain. The new step is 1 or 2 (Next's upper bound is exclusive), which is then
		/// multiplied by Boost in MoveIt.
		/// </summary>
		private void BounceIt()
		{
			if (NewLocation.X + MoverWidth> Width)
			{
				MoveX = -random.Next(1,3);
			}
			else if (NewLocation.X < 0)
			{
				MoveX = random.Next(1,3);
			}
			else if (NewLocation.Y + MoverHeight > Height)
			{
				MoveY = -random.Next(1,3);
			}
			else if (NewLocation.Y < 0)
			{
				MoveY = random.Next(1,3);
			}
		}
		
		#endregion Methods
	}
}
