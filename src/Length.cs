/// <summary>
/// Stores a distance only as metres and presents it in other units through paired properties: each
/// getter multiplies meters by that unit's per-metre factor and each setter divides by it, so
/// writing any unit overwrites the single stored value.
/// </summary>
public struct Length
{
	private const float MilesPerMetre = 0.0006213712f;
	private const float KiloMetresPerMetre = 0.001f;
	private const float YardsPerMetre = 1.0936133f;
	private const float MillimetresPerMetre = 1000f;
	private const float CentimetresPerMetre = 100f;
	private const float MetresPerMetre = 1f;
	private const float FeetPerMetre = 3.28084f;
	private const float InchesPerMetre = 39.37008f;

	/// <summary>
	/// The only stored state; e.g. setting feet to 3.28084 makes meters 1, and reading inches then
	/// gives 39.37008.
	/// </summary>
	public float meters;

	public float yards {
		get {
			return this.meters * Length.YardsPerMetre;
		}
		set {
			this.meters = value / Length.YardsPerMetre;
		}
	}

	public float feet {
		get {
			return this.meters * Length.FeetPerMetre;
		}
		set {
			this.meters = value / Length.FeetPerMetre;
		}
	}

	public float inches {
		get {
			return this.meters * Length.InchesPerMetre;
		}
		set {
			this.meters = value / Length.InchesPerMetre;
		}
	}

	public float miles {
		get {
			return this.meters * Length.MilesPerMetre;
		}
		set {
			this.meters = value / Length.MilesPerMetre;
		}
	}

	public float km {
		get {
			return this.meters * Length.KiloMetresPerMetre;
		}
		set {
			this.meters = value / Length.KiloMetresPerMetre;
		}
	}

	public float mm {
		get {
			return this.meters * Length.MillimetresPerMetre;
		}
		set {
			this.meters = value / Length.MillimetresPerMetre;
		}
	}

	public float cm {
		get {
			return this.meters * Length.CentimetresPerMetre;
		}
		set {
			this.meters = value / Length.CentimetresPerMetre;
		}
	}
}
