// Plain stand-in of Apple's CoreAnimation for running EltaTo off-device: a layer keeps its looks, draws nothing.
using System;
using CoreGraphics;
using Foundation;

namespace CoreAnimation
{
	public class CALayer : NSObject
	{
		public nfloat CornerRadius { get; set; }
		public nfloat BorderWidth { get; set; }
		public CGColor BorderColor { get; set; }
		public CGColor ShadowColor { get; set; }
		public CGSize ShadowOffset { get; set; }
		public float ShadowOpacity { get; set; }
		public nfloat ShadowRadius { get; set; }
		public bool MasksToBounds { get; set; }
	}
}
