/*
 * Base for option panels that drive NGUI UISlider controls. It maps slider positions to and from
 * five fixed steps (0, 0.25, 0.5, 0.75, 1). It also moves a slider by a fixed interval: 0.25 for
 * general settings or 0.1 for auto-potion sliders, clamped to 0..1. Every helper returns quietly
 * when the slider is null, and Reset is an empty virtual hook for subclasses.
 */
using UnityEngine;

public class TM_OptionAttribute
{
	const   float   m_fSliderInterval               = 0.25f;
	const   float   m_fAutoPotionSliderInterval     = 0.1f;

    private float[] m_fSliderValue = new float[] { 0.0f, 0.25f, 0.5f, 0.75f, 1.0f };

	#region Unity
	public TM_OptionAttribute()
	{
	}
	#endregion

	#region FUNC
	public virtual void Reset()
	{
	}

    protected int GetSliderValue( UISlider vSlider )
    {
        if ( vSlider == null )
        {
            return 0;
        }

        // Matching uses exact float equality, so a value between steps, such as 0.3, matches no
        // entry and the method returns step 0.
        for ( int i = 0; i < m_fSliderValue.Length; ++i )
        {
            if ( m_fSliderValue[i].Equals( vSlider.value ) )
            {
                return i;
            }
        }

        return 0;
    }

	protected void SetSliderValueByStep( int iValue, UISlider vSlider )
    {
		if ( vSlider == null )
        {
            return;
        }

		// Negative steps clamp to 0, but iValue must also be at most 4, the last index of
		// m_fSliderValue.
		int iStep = Mathf.Max( iValue, 0 );
        vSlider.value = m_fSliderValue[iStep];
    }

    protected void SetSliderValue( float fValue, UISlider vSlider )
    {
        if ( vSlider == null )
        {
            return;
        }

		vSlider.value = fValue;
    }

    protected void Decrease( UISlider vSlider )
    {
        if ( vSlider == null )
        {
            return;
        }

        // Example: 0.1 minus 0.25 gives -0.15, which clamps to 0.
        vSlider.value = System.Math.Max( vSlider.value - m_fSliderInterval, 0.0f );
    }

    protected void Increase( UISlider vSlider )
    {
        if ( vSlider == null )
        {
            return;
        }

        vSlider.value = System.Math.Min( vSlider.value + m_fSliderInterval, 1.0f );
    }

	protected void AutoPotionInDecrease( UISlider vSlider )
	{
		if ( vSlider == null )
		{
			return;
		}

		vSlider.value = System.Math.Max( vSlider.value - m_fAutoPotionSliderInterval, 0.0f );
	}

	protected void AutoPotionInCrease( UISlider vSlider )
	{
		if ( vSlider == null )
		{
			return;
		}

		vSlider.value = System.Math.Min( vSlider.value + m_fAutoPotionSliderInterval, 1.0f );
	}
	#endregion
}
