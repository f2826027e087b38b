using UnityEngine;

public class NGUIDashBoard : MonoBehaviour {
	public enum Unit { kmh, mph }

	public UILabel speedLabel;
	public UILabel RPM_Label;
	public UILabel gearLabel;
	public Transform RPM_Needle;
	public Unit speedUnit = Unit.kmh;

	private const float needleAngleAtZero = 120f;	// needle z angle at 0 rpm
	private const float needleSweep = 240f;			// degrees from 0 rpm to maxRPM, clockwise
	private float speedFactor = 3.6f;				// m/s to the shown unit
	private string unitText = " km/h";
	private Drivetrain drivetrain;

	void Start() {
		drivetrain = GetComponent<Drivetrain>();
		SetUnit();
	}

	public void SetUnit() {
		if (speedUnit == Unit.kmh) {
			speedFactor = 3.6f;
			unitText = " km/h";
		}
		else {
			speedFactor = 2.237f;
			unitText = " mph";
		}
	}

	void Update() {
		if (speedLabel != null) {
			speedLabel.text = Mathf.Round(Mathf.Abs(drivetrain.velo) * speedFactor) + unitText;
		}
		if (RPM_Label != null) {
			RPM_Label.text = Mathf.Round(drivetrain.rpm) + string.Empty;
		}
		if (gearLabel != null) {
			// gear 0 is reverse, 1 neutral, 2 and up the forward gears (as in Drivetrain.gearRatios)
			gearLabel.text = drivetrain.gear == 0 ? "R" : drivetrain.gear == 1 ? "N" : (drivetrain.gear - 1) + string.Empty;
		}
		if (RPM_Needle != null && drivetrain.maxRPM > 0) {
			RPM_Needle.localEulerAngles = new Vector3(0, 0, needleAngleAtZero - Mathf.Clamp01(drivetrain.rpm / drivetrain.maxRPM) * needleSweep);
		}
	}
}
