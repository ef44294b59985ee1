using Android.Views;
using Android.Views.Animations;
using Android.Widget;


namespace RalnoNex
{
	/// <summary>
	/// Clase con extensiones para la implementación de las animaciones.
	/// </summary>
	public static class ExtensionAnimations
	{
        #region Methods
		/// <summary>
        /// Method to expand a view with animation
        /// </summary>
        /// <param name="viewToExpand"></param>
        public static void Expand(View viewToExpand)
		{
			// El child debe ser visible para medir
			(viewToExpand as ViewGroup).GetChildAt(0).Visibility = ViewStates.Visible;

			// Obtener la altura luego de medir el View: the parent's width, and as tall as the content
			viewToExpand.Measure(View.MeasureSpec.MakeMeasureSpec(((View)viewToExpand.Parent).Width, MeasureSpecMode.Exactly),
			                     View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

			// Measured while the first child is visible so the height includes the content; the
			// child is hidden again during the animation.
			int measuredHeight = viewToExpand.MeasuredHeight;

			// El Child lo volvemos a ocultar
			(viewToExpand as ViewGroup).GetChildAt(0).Visibility = ViewStates.Gone;

			// Establecer un alto inicial para la aparición (pequeño)
			viewToExpand.LayoutParameters.Height = 1;
			viewToExpand.Visibility = ViewStates.Visible;

			// Instanciar la animación
			Animation expandAnimation = new AnimationExpand(viewToExpand, measuredHeight);
			expandAnimation.Duration = 750;
			viewToExpand.StartAnimation(expandAnimation);
		}


		/// <summary>
		/// Method to collapse a view with animation
		/// </summary>
		/// <param name="viewToCollapse"></param>
		public static void Collapse(View viewToCollapse)
		{
			// Uses the last measured height, so the view must already have been laid out.
			int initialHeight = viewToCollapse.MeasuredHeight;

			// Instanciar la animación
			Animation collapseAnimation = new AnimationCollapse(viewToCollapse, initialHeight);
			collapseAnimation.Duration = 750;
			viewToCollapse.StartAnimation(collapseAnimation);
		}
        #endregion


		protected class AnimationExpand : Animation
        {
            readonly View View;
            readonly View Child;
            readonly int TargetHeight;

            public AnimationExpand(View v, int targetHeight)
            {
                View = v;
                Child = (v as ViewGroup).GetChildAt(0); ;
                TargetHeight = targetHeight;
            }
            protected override void ApplyTransformation(float interpolatedTime, Transformation t)
            {
                // The height grows linearly with time; for a 400 px target, time 0.5 gives 200 px.
                View.LayoutParameters.Height = (int)(TargetHeight * interpolatedTime);
                View.RequestLayout();

                // The content is shown only at the end so it is not squeezed while the height
                // grows.
                if (interpolatedTime == 1)
                {
                    Child.Visibility = ViewStates.Visible;
                }
            }

            public override bool WillChangeBounds()
            {
                return true;
            }
        }


		protected class AnimationCollapse : Animation
        {
            readonly View View;
            readonly View Child;
            readonly int InitialHeight;

            public AnimationCollapse(View v, int initialHeight)
            {
                View = v;
                Child = (v as ViewGroup).GetChildAt(0);
                InitialHeight = initialHeight;
            }
            protected override void ApplyTransformation(float interpolatedTime, Transformation t)
            {
                if (interpolatedTime == 0)
                {
                    View.LayoutParameters.Height = InitialHeight;
                    Child.Visibility = ViewStates.Invisible;
                }

                // The height shrinks as InitialHeight × (1 − time); 400 px at time 0.25 gives 300
                // px.
                View.LayoutParameters.Height = (int)(InitialHeight * (1 - interpolatedTime));
                View.RequestLayout();

                if (interpolatedTime == 1)
                {
                    // The view ends Invisible, not Gone, so its layout slot stays at height 0.
                    View.Visibility = ViewStates.Invisible;
                }
            }

            public override bool WillChangeBounds()
            {
                return true;
            }
        }
    }
}
