/*
 * Builds the car specs text, draws torque/power and gear-speed curves onto a shared grid texture,
 * handles track and championship selection, and reapplies a vehicle's saved customizations.
 * UpdateCarSpecsUI sets upgradedMaxTorque, upgradedMaxPower and maxRPM, and then calls
 * UpdateGridTextureTorque, which reads them, so the two must run in that order. Both graph methods
 * first copy the clean pixels from buffer into gridTexture, then draw, then call Apply, so earlier
 * curves never pile up. Restore uses the same buffer to put the texture back when the application
 * quits. LoadLocalVehicleProfile compares cached part indexes with the saved profile and reapplies
 * only the parts that changed.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat;

public partial class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Expects drivetrain, currentVehicle and persistentData.vehicles[indexC] to describe the same
	/// car. Writes one value per line in a fixed order: layout, transmission, engine, power,
	/// torque, gear count, shift time, weight and turbo. It also sets maxRPM, which the torque
	/// graph uses as its RPM axis.
	/// </summary>
	private void UpdateCarSpecsUI()
	{
		// Boost adds 0.3375 (0.5 × 0.675) of the turbo pressure on top of the external multiplier.
		// Example: maxTorque 300, externalMultiplier 1.1 and pressure 1 give 300 × 1.1 × 1.3375 =
		// 441.375 Nm.
		upgradedMaxTorque = (drivetrain.maxTorque * drivetrain.externalMultiplier * (1 + drivetrain.externalTurboPressure * 0.5f * 0.675f));
		upgradedMaxPower = (drivetrain.maxPower * drivetrain.externalMultiplier * (1 + drivetrain.externalTurboPressure * 0.5f * 0.675f));

		//The idea is to check if in a custom car, explore its specs and returns them to UI
		//it`s useful for adding or removing performance parts to a custom or predefined car

		if (carSpecsValues != null)
		{
			// The layout enum name goes through ParseString so that underscores and "dot" read as
			// plain text.
			CarSpecs myCarSpecs = currentVehicle.GetComponent<CarSpecs>();
			carSpecsValues.text = ParseString(myCarSpecs.layout.ToString()) + "\n";
			carSpecsValues.text += drivetrain.transmission + " ";
			if (drivetrain.transmission == Drivetrain.Transmissions.AWD)
			{
				// frontRearPowerRepartition is shown as the rear share and its complement as the
				// front share. The percentages are plain float products, not rounded.
				carSpecsValues.text += "(" + (1 - drivetrain.frontRearPowerRepartition) * 100 + "% Front " + drivetrain.frontRearPowerRepartition * 100 + "% Rear)";
			}

			carSpecsValues.text += "\n";
			carSpecsValues.text += myCarSpecs.engine + "\n";

			//calculate the difference w/ or w/o performance parts
			int hPDifference = Mathf.RoundToInt(upgradedMaxPower) - persistentData.vehicles[indexC].actualMaxPower;

			// Negative numbers already carry their own minus sign, so only a positive difference
			// gets "+". A zero difference adds no bracket at all. Example: 441 HP against a stored
			// 400 shows " (+41 HP)".
			string hPDifferenceSymbol = "+";
			if (hPDifference < 0)
			{
				hPDifferenceSymbol = string.Empty;
			}
			string hPDifferenceText = string.Empty;
			if (hPDifference != 0)
			{
				hPDifferenceText = " (" + hPDifferenceSymbol + hPDifference + " HP)";
			}

			// The power figure is rounded to a whole HP, and the stored actualMaxPower is compared
			// after rounding as well.
			carSpecsValues.text += Mathf.RoundToInt(upgradedMaxPower) + " HP" + hPDifferenceText + " at " + drivetrain.maxPowerRPM + " RPM\n";


			// The difference is taken in Nm first and converted afterwards for imperial display.
			int tQDifference = Mathf.RoundToInt(upgradedMaxTorque) - persistentData.vehicles[indexC].actualMaxTorque;

			string tQDifferenceSymbol = "+";
			if (tQDifference < 0)
			{
				tQDifferenceSymbol = string.Empty;
			}

			string tQDifferenceText = string.Empty;
			if (tQDifference != 0)
			{
				// UnitKmh also acts as the metric/imperial switch for torque and weight, not just
				// for speed.
				if (persistentData.UnitKmh)
				{
					tQDifferenceText = " (" + tQDifferenceSymbol + tQDifference + " Nm)";
				}
				else
				{
					// 0.73756 converts Nm to ft lb. The difference is converted and rounded on its
					// own, so it can differ by one from subtracting the two rounded totals.
					tQDifferenceText = " (" + tQDifferenceSymbol + Mathf.RoundToInt(tQDifference * 0.73756f) + " ft lb)";
				}
			}

			if (persistentData.UnitKmh)
			{
				carSpecsValues.text += Mathf.RoundToInt(upgradedMaxTorque) + " Nm" + tQDifferenceText + " at " + drivetrain.maxTorqueRPM + " RPM\n";
			}
			else
			{
				// Example: 441.375 Nm × 0.73756 ≈ 325.5, which displays as 326 ft lb.
				carSpecsValues.text += Mathf.RoundToInt(upgradedMaxTorque * 0.73756f) + " ft lb" + tQDifferenceText + " at " + drivetrain.maxTorqueRPM + " RPM\n";
			}

			// The first two entries of gearRatios are not counted. The gear graph also starts at
			// index 2. Example: 8 ratios show as 6 gears.
			carSpecsValues.text += (drivetrain.gearRatios.Length - 2) + "\n";

			// Shift time is a float, so any nonzero difference shows a bracket, however small.
			float shiftDifference = drivetrain.shiftTime - persistentData.vehicles[indexC].originalShiftTime;

			string shiftDifferenceSymbol = "+";
			if (shiftDifference < 0)
			{
				shiftDifferenceSymbol = string.Empty;
			}

			string shiftDifferenceText = string.Empty;
			if (shiftDifference != 0)
			{
				// persistentData.RoundTo with argument 3 is applied to both the difference and the
				// total.
				shiftDifferenceText = " (" + shiftDifferenceSymbol + persistentData.RoundTo(shiftDifference, 3) + " secs)";
			}

			carSpecsValues.text += persistentData.RoundTo(drivetrain.shiftTime, 3) + " secs " + shiftDifferenceText+ "\n";



			// Weight comes from the live rigidbody mass, so weight-reduction parts show up once
			// they have changed that mass.
			int weightDifference = Mathf.RoundToInt((currentVehicle.rigidbody.mass - persistentData.vehicles[indexC].originalWeight));

			string weightDifferenceSymbol = "+";
			if (weightDifference < 0)
			{
				weightDifferenceSymbol = string.Empty;
			}

			string weightDifferenceText = string.Empty;
			if (weightDifference != 0)
			{
				if (persistentData.UnitKmh)
				{
					weightDifferenceText = " (" + weightDifferenceSymbol + weightDifference + " Kg)";
				}
				else
				{
					// 2.2 converts kg to lbs, applied to the rounded kg difference.
					weightDifferenceText = " (" + weightDifferenceSymbol + Mathf.RoundToInt(weightDifference * 2.2f) + " lbs)";
				}
			}

			if (persistentData.UnitKmh)
			{
				carSpecsValues.text += Mathf.RoundToInt(currentVehicle.rigidbody.mass) + " Kg " + weightDifferenceText + "\n";
			}
			else
			{
				carSpecsValues.text += Mathf.RoundToInt(currentVehicle.rigidbody.mass * 2.2f) + " lbs" + weightDifferenceText + "\n";
			}

			// This is the last line, so it has no trailing newline.
			carSpecsValues.text += drivetrain.turboCharged ? "Yes (" + drivetrain.actualMaxTurboPressure + " bar)" : "No";
		}

		//calculate how to show the maxRPM on the UI
		if (drivetrain.maxRPM < 5000)
		{
			// Below 5000, maxRPM divided by 1000 is ceiled and multiplied back by 1000. At 5000 or
			// more the axis is fixed at 9000, and the torque graph's loop stops at this value, so
			// nothing past it is plotted.
			maxRPM = Mathf.CeilToInt(drivetrain.maxRPM / 1000) * 1000;
		}
		else
		{
			maxRPM = 9000;
		}

		// The graph is redrawn only while the grid object is active.
		if (gridGameObject.activeSelf)
		{
			UpdateGridTextureTorque();
		}
	}

	/// <summary>
	/// The height is split into seven bands. A torque equal to the stock maxTorque reaches 2/7 of
	/// the height and a power equal to the stock maxPower reaches 5/7, both multiplied by
	/// curveFactor. The axis labels divide by the same factors, so they stay aligned with the
	/// pixels.
	/// </summary>
	private void UpdateGridTextureTorque()
	{
		//The idea is to show a GridTexture on UI for each available vehicle. Then, a line representing
		//torque and power curves is drawn for the current vehicle according to its performance parts.
		//Support and labels are also shown on texture

		//Restore the clean grid first, then draw on it and call Apply() in the end
		gridTexture.SetPixels(buffer);

		int actualPowerPixelY;
		int actualTorquePixelY;
		int powerPixelY;
		int torquePixelY;
		int pixelX;
		float actualTorqueNm;
		float actualHP;
		float powerCurveNm;
		float powerCurveHP;

		//Divides the texture into 7 lines; Last line will be 0 value
		int divElements = 7; 
		// Each band is 1/7 of the height. k is 2/7 for torque and j is 5/7 for power.
		float onePieceOfPowerTorque = (1f/(float)divElements);
		float torqueFactor = 2;
		float powerFactor = divElements - torqueFactor;
		float k = onePieceOfPowerTorque * torqueFactor;
		float j = onePieceOfPowerTorque * powerFactor;

		//at this moment we dont have the real maxTorque from this vehicle, so we will estimate the Y pixel
		int maxTorquePixelY = Mathf.RoundToInt((upgradedMaxTorque / drivetrain.maxTorque) * gridTexture.height * k);
		// These heights mark the upgraded maxima. They are multiplied by curveFactor only when
		// drawn.
		int maxPowerPixelY = Mathf.RoundToInt((upgradedMaxPower / drivetrain.maxPower) * gridTexture.height * j);

		// The engine gain is the multiplier's excess over 1 plus 0.3375 × turbo pressure. It picks
		// how many bands the curves shrink by.
		float engineMultiplier = (drivetrain.externalMultiplier - 1) + (drivetrain.externalTurboPressure * 0.5f) * 0.675f;		
		// A gain of 0 gives ceil(0) − 1 = −1, which is clamped to 0, so curveFactor becomes 1.
		multiplier = (Mathf.Ceil(engineMultiplier / 0.3f)) - 1;
		if (multiplier < 0)
		{
			multiplier = 0;
		}
		else if (multiplier >= 1)
		{
			// When multiplier is 1, the clamp returns its minimum of 1, so extraAmountN is 0.3.
			// Example: gain 0.4375 gives ceil(1.458) − 1 = 1, then ceil(1.758) − 1 = 1. The result
			// is curveFactor = 1 − 1/7 ≈ 0.857.
			float extraAmountN = 0.3f / Mathf.Clamp((multiplier - 1) * (multiplier - 1), 1, (multiplier - 1)* (multiplier - 1));
			multiplier = (Mathf.Ceil(engineMultiplier / 0.3f + extraAmountN)) - 1;
		}

		float curveFactorExtraAmount = 0;
		if (multiplier >= 4)
		{
			// From 4 upward, part of the shrink is given back. Example: multiplier 4 gives 4/4 ×
			// 0.05 = 0.05, so curveFactor = 1 − 4/7 + 0.05 ≈ 0.479.
			curveFactorExtraAmount = multiplier / 4 * 0.05f;
		}

		// Clamp01 keeps the factor between 0 and 1, so curves are only ever shrunk.
		curveFactor = Mathf.Clamp01(1 - (onePieceOfPowerTorque * multiplier) + curveFactorExtraAmount);

		float myMultiplier = 1;
		// With an aftermarket turbo, the second, thinner curve is computed with no turbo pressure
		// at all.
		if(persistentData.vehicles[indexC].customizations.isTurboAfterMarket)
		{
			myMultiplier = 0.0f;
		}
		else
		{ 
			myMultiplier = 1.0f;
		}
				
		// Each whole RPM from 0 to maxRPM is one sample, so up to 9001 iterations, each setting
		// several pixels.
		for (float i = 0; i <= maxRPM; i++)
		{
			// Boost ramps linearly and is full from maxTorqueRPM on. Example: maxTorqueRPM 4000
			// and i 2000 give 0.5.
			float turboPressure = Mathf.Clamp01(i / drivetrain.maxTorqueRPM);
			{
				actualTorqueNm = (drivetrain.CalcEngineTorque(drivetrain.actualMultiplier, i, drivetrain.actualMaxTurboPressure * turboPressure));
				// Torque times angular speed gives power. The 0.001 moves it to kilowatts before
				// KW2HP converts it to HP.
				actualHP = (actualTorqueNm * i * drivetrain.RPM2angularVelo * 0.001f) * drivetrain.KW2HP;
			}

			// This second curve uses powerMultiplier and maxTurboPressure instead of the actual
			// values, and it is drawn one pixel thick.
			powerCurveNm = (drivetrain.CalcEngineTorque(drivetrain.powerMultiplier, i, 
				drivetrain.maxTurboPressure * turboPressure * myMultiplier));
			powerCurveHP = (powerCurveNm * i * drivetrain.RPM2angularVelo * 0.001f) * drivetrain.KW2HP;
						
			torquePixelY = Mathf.RoundToInt((powerCurveNm / drivetrain.maxTorque) * gridTexture.height * k * curveFactor);
			powerPixelY = Mathf.RoundToInt((powerCurveHP / drivetrain.maxPower) * gridTexture.height * j * curveFactor);

			actualTorquePixelY = Mathf.RoundToInt((actualTorqueNm / drivetrain.maxTorque) * gridTexture.height * k * curveFactor);
			actualPowerPixelY = Mathf.RoundToInt((actualHP / drivetrain.maxPower) * gridTexture.height * j * curveFactor);

			// i / maxRPM maps 0…maxRPM onto 0…width.
			pixelX = Mathf.RoundToInt((i / maxRPM) * gridTexture.width);

			// The torque marker runs from maxTorqueRPM to the right edge. The power marker below
			// runs from the left edge up to maxPowerRPM.
			if (i >= drivetrain.maxTorqueRPM)
			{
				gridTexture.SetPixel(pixelX, Mathf.RoundToInt( maxTorquePixelY * curveFactor), Color.green);
			}

			// Zero or negative heights are skipped. The thick line extends two pixels downward
			// from the curve.
			if (actualTorquePixelY > 0)
			{
				//we draw a line so it might be easier to see even after customization
				gridTexture.SetPixel(pixelX, actualTorquePixelY, Color.green);
				gridTexture.SetPixel(pixelX, actualTorquePixelY - 1, Color.green);
				gridTexture.SetPixel(pixelX, actualTorquePixelY - 2, Color.green);
			}

			if (i <= drivetrain.maxPowerRPM)
			{
				 gridTexture.SetPixel(pixelX, Mathf.RoundToInt(maxPowerPixelY * curveFactor), Color.red);
			}

			if (actualPowerPixelY > 0)
			{
				//we draw a line so it might be easier to see even after customization
				gridTexture.SetPixel(pixelX, actualPowerPixelY, Color.red);
				gridTexture.SetPixel(pixelX, actualPowerPixelY - 1, Color.red);
				gridTexture.SetPixel(pixelX, actualPowerPixelY - 2, Color.red);
			}

			if (torquePixelY > 0)
			{
				gridTexture.SetPixel(pixelX, torquePixelY, Color.green);
			}

			if (powerPixelY > 0)
			{
				gridTexture.SetPixel(pixelX, powerPixelY, Color.red);
			}
		}
		
		//Update the texture on UI without recalculating mipmaps
		gridTexture.Apply(false);

		//calculate the axis values according to max torque and power. We hardcoded the (n+1) to match
		//the number of lines on texture

		string xPower = string.Empty;
		{
			// Line n, counted from the bottom, stands for maxPower × n / (5 × curveFactor).
			// Example: maxPower 300 with curveFactor 1 gives 420, 360, 300, 240, 180, 120, 60, 0.
			xPower += Mathf.Round(drivetrain.maxPower * (7f / (powerFactor * curveFactor))) + " HP\n";
			xPower += Mathf.Round(drivetrain.maxPower * (6f / (powerFactor * curveFactor))) + " HP\n";
			xPower += Mathf.Round(drivetrain.maxPower * (5f / (powerFactor * curveFactor))) + " HP\n";
			xPower += Mathf.Round(drivetrain.maxPower * (4f / (powerFactor * curveFactor))) + " HP\n";
			xPower += Mathf.Round(drivetrain.maxPower * (3f / (powerFactor * curveFactor))) + " HP\n";
			xPower += Mathf.Round(drivetrain.maxPower * (2f / (powerFactor * curveFactor))) + " HP\n";
			xPower += Mathf.Round(drivetrain.maxPower * (1f / (powerFactor * curveFactor))) + " HP\n";
			xPower += "0 HP";
		}
		powerLabel.text = xPower;

		string xTorque = string.Empty;
		{
			// Line n stands for maxTorque × n / (2 × curveFactor). Example: 400 Nm with factor 1
			// gives 800, 600, 400, 200, 0.
			xTorque += Mathf.Round(drivetrain.maxTorque * (4f / (torqueFactor * curveFactor))) + " NM\n";
			xTorque += Mathf.Round(drivetrain.maxTorque * (3f / (torqueFactor * curveFactor))) + " NM\n";
			xTorque += Mathf.Round(drivetrain.maxTorque * (2f / (torqueFactor * curveFactor))) + " NM\n";
			xTorque += Mathf.Round(drivetrain.maxTorque * (1f / (torqueFactor * curveFactor))) + " NM\n";			
			xTorque += "0 NM";
		}		
		torqueLabel.text = xTorque;

		string xRPM = string.Empty;
		{
			xRPM += "0       ";
			// There are nine equal steps. With maxRPM 9000 each step is 1000.
			xRPM += Mathf.Round(maxRPM * (1f / 9f)) + "    ";
			xRPM += Mathf.Round(maxRPM * (2f / 9f)) + "    ";
			xRPM += Mathf.Round(maxRPM * (3f / 9f)) + "    ";
			xRPM += Mathf.Round(maxRPM * (4f / 9f)) + "    ";
			xRPM += Mathf.Round(maxRPM * (5f / 9f)) + "    ";
			xRPM += Mathf.Round(maxRPM * (6f / 9f)) + "    ";
			xRPM += Mathf.Round(maxRPM * (7f / 9f)) + "    ";
			xRPM += Mathf.Round(maxRPM * (8f / 9f)) + "    ";
			xRPM += Mathf.Round(maxRPM * (9f / 9f)) + " RPM";
		}	
		RPMLabel.text = xRPM;
	}

	/// <summary>
	/// Draws speed against RPM for every forward gear, cycling through colors. The vertical scale
	/// is the top speed in the last gear at maxRPM.
	/// </summary>
	private void UpdateGridTextureGears()
	{
		//The idea is to show a GridTexture on UI for each available vehicle. Then, a line representing
		//Speed and RPM will be drawn for each gear

		//Restore the clean grid first, then draw on it and call Apply() in the end
		gridTexture.SetPixels(buffer);

		int colorCount = 0;

		float kmhOrmph = 1.0f;
		if (!persistentData.UnitKmh)
		{
			// 0.621 converts km/h to mph.
			kmhOrmph = 0.621f;
		}
		//only recalculates the maxSpeed of all gears if it is different.
		if (oldFinalDriveRatio != drivetrain.finalDriveRatio)
		{
			// The wheel circumference × RPM × 60 / 1000 gives km/h for a radius in meters, divided
			// by the overall ratio. Example: 7000 RPM, r 0.3, last ratio 0.8 and final drive 4
			// give ≈ 791.7 / 3.2 ≈ 247. Only a change in final drive triggers this; otherwise the
			// cached maxSpeed is reused.
			float speedAux = (drivetrain.maxRPM * carDynamics.averageWheelsRadius * 2 * Mathf.PI * 60 / 1000) / (drivetrain.gearRatios[drivetrain.gearRatios.Length - 1] * drivetrain.finalDriveRatio);
			maxSpeed = Mathf.RoundToInt(speedAux * kmhOrmph);
			oldFinalDriveRatio = drivetrain.finalDriveRatio;
		}
									
		// Starts at index 2, matching the gear count shown in the specs text.
		for (int gear = 2; gear < drivetrain.gearRatios.Length; gear++)
		{
			// The color index wraps to 0 when there are more gears than colors.
			if (colorCount == colors.Length)
			{
				colorCount = 0;
			}

			for (float rpm = 0; rpm <= drivetrain.maxRPM; rpm++)
			{
				
				// Abs lets a negative ratio still plot as a positive speed.
				float speed = (rpm * carDynamics.averageWheelsRadius * 2 * Mathf.PI * 60 / 1000) / ((Mathf.Abs(drivetrain.gearRatios[gear]) * drivetrain.finalDriveRatio));
				speed *= kmhOrmph;

				int pixelY = Mathf.RoundToInt((speed / maxSpeed) * gridTexture.height);
				
				// Points above the top row are skipped. A point exactly at the height is still
				// drawn.
				if (pixelY <= gridTexture.height)
				{
					int pixelX = Mathf.RoundToInt((rpm / drivetrain.maxRPM) * gridTexture.width);
					gridTexture.SetPixel(pixelX, pixelY, colors[colorCount]);
				}
			}

			colorCount++;
		}
		
		//Update the texture on UI without recalculating mipmaps
		gridTexture.Apply(false);

		//calculate the axis values according to max speed and RPM. We hardcoded the (n+1) to match
		//the number of lines on texture

		string xSpeed = string.Empty;
		string mySpeedUnit = "Kmh";

		if (!persistentData.UnitKmh)
		{
			mySpeedUnit = "mph";
		}

		// Seven equal steps. Example: maxSpeed 247 gives 247, 212, 176, 141, 106, 71, 35, 0.
		xSpeed += Mathf.Round(maxSpeed * (7f / 7f)) + " " + mySpeedUnit + "\n";
		xSpeed += Mathf.Round(maxSpeed * (6f / 7f)) + " " + mySpeedUnit + "\n";
		xSpeed += Mathf.Round(maxSpeed * (5f / 7f)) + " " + mySpeedUnit + "\n";
		xSpeed += Mathf.Round(maxSpeed * (4f / 7f)) + " " + mySpeedUnit + "\n";
		xSpeed += Mathf.Round(maxSpeed * (3f / 7f)) + " " + mySpeedUnit + "\n";
		xSpeed += Mathf.Round(maxSpeed * (2f / 7f)) + " " + mySpeedUnit + "\n";
		xSpeed += Mathf.Round(maxSpeed * (1f / 7f))+ " " + mySpeedUnit + "\n";
		xSpeed += "0 " + mySpeedUnit;

		speedLabel.text = xSpeed;

		string xRPMGears = string.Empty;
		{
			xRPMGears += "0       ";
			xRPMGears += Mathf.Round(drivetrain.maxRPM * (1f / 9f)) + "    ";
			xRPMGears += Mathf.Round(drivetrain.maxRPM * (2f / 9f)) + "    ";
			xRPMGears += Mathf.Round(drivetrain.maxRPM * (3f / 9f)) + "    ";
			xRPMGears += Mathf.Round(drivetrain.maxRPM * (4f / 9f)) + "    ";
			xRPMGears += Mathf.Round(drivetrain.maxRPM * (5f / 9f)) + "    ";
			xRPMGears += Mathf.Round(drivetrain.maxRPM * (6f / 9f)) + "    ";
			xRPMGears += Mathf.Round(drivetrain.maxRPM * (7f / 9f)) + "    ";
			xRPMGears += Mathf.Round(drivetrain.maxRPM * (8f / 9f)) + "    ";
			xRPMGears += Mathf.Round(drivetrain.maxRPM * (9f / 9f)) + " RPM";
		}

		RPMLabelGears.text = xRPMGears;
	}

	/// <summary>
	/// Unity calls this on quit, which puts the shared texture back to its clean pixels.
	/// </summary>
	void OnApplicationQuit()
	{
		Restore();
	}

	private void Restore()
	{
		// Does nothing if no texture was ever assigned.
		if (gridTexture != null)
		{
			//The texture is stored on project. If we change it on runtime, it will still
			//modified after playing. So we restore it the old way
			gridTexture.SetPixels(buffer);
			gridTexture.Apply(false);
		}
	}

	/// <summary>
	/// Every occurrence of the letters "dot" is replaced, not only those between digits, and
	/// underscores are replaced before trimming.
	/// </summary>
	private string ParseString(string myString)
	{
		//mainly used to make enum names readable, like:
		//1dot02 = 1.02
		//Front_Engine = Front Engine

		//replaces the _ in the names with spaces
		myString = myString.Replace("_", " ");

		//sets the floats right
		myString = myString.Replace("dot", ".");

		//trim the extra spaces
		myString = myString.Trim();

		return myString;
	}

	/// <summary>
	/// Makes indexT the selected track. The track counts as owned if it is unlocked or
	/// persistentData.testing is set. Only an owned track is saved to PlayerPrefsObscured;
	/// otherwise the buy icon and cost are shown.
	/// </summary>
	void OnChangeTrackClick(int indexT, int previousIndex)
	{		
		onlyInPaidVersion = persistentData.tracks[indexT].onlyInPaidVersion;		
		persistentData.selectedTrack = indexT;
		trackSprite.spriteName = persistentData.tracks[indexT].spriteName;
		selectLabel.text = "Select Track";

		isItemOwned = (!persistentData.tracks[indexT].locked || persistentData.testing == true);

		if (!isItemOwned)
		{
			nextButton.spriteName = "buyIcon";
			cost = persistentData.tracks[indexT].cost;
			selectionNameCost.SetActive(true);
			selectionNameCostLabel.text = cost + string.Empty;
		}
		else
		{
			PlayerPrefsObscured.SetInt("selectedTrack", persistentData.selectedTrack);
			nextButton.spriteName = "SelectSelectOnly";
			selectionNameCost.SetActive(false);
		}

		// The paid-only marker appears only when the track is paid-only and this is not the paid
		// version.
		paidOnlySprite.SetActive(persistentData.tracks[indexT].onlyInPaidVersion && !persistentData.paidVersion);

		//we don`t want to mess with training tracks! silly me..
		if (!persistentData.tracks[indexT].trainingTrack)
		{
			// For non-training tracks, the race mode checkboxes (the parent of freerideChk) are
			// shown, and the box matching the current raceMode is ticked.
			freerideChk.transform.parent.gameObject.SetActive(true);
			
			if (persistentData.raceMode == RaceMode.driftRace)
			{
				driftRaceChk.value = true;
			}
			else if (persistentData.raceMode == RaceMode.timeAttackRace)
			{
				timeAttackRaceChk.value = true;
			}
			else if (persistentData.raceMode == RaceMode.freeRide)
			{
				freerideChk.value = true;
			}
		}
		else
		{
			freerideChk.transform.parent.gameObject.SetActive(false);
		}
	}	

	/// <summary>
	/// Selects a championship. It may unlock it from the previous championship's result, then sets
	/// the button state and refreshes the race list.
	/// </summary>
	void OnChangeChampionshipClick(int indexCR, int previousIndex)
	{
		onlyInPaidVersion = persistentData.championships[indexCR].onlyInPaidVersion;
		persistentData.selectedChampionship = indexCR;

		lockerSprite.gameObject.SetActive(false);

		//to avoid glitches in the future, check if previous championship is completed and this is locked
		//Maybe it was missed from facebook cache. In this case save it and unlock ;)
		if (indexCR > 0)
		{
			// Cups are compared as ints, so any cup whose enum value is at least
			// minCupForPrevChampToUnlock qualifies. The first championship is never checked.
			if ((int) persistentData.championships[indexCR - 1].cup >= (int)persistentData.championships[indexCR].minCupForPrevChampToUnlock)
			{
				if (persistentData.championships[indexCR].locked)
				{
					persistentData.championships[indexCR].locked = false;
					// The unlock is written to PlayerPrefsObscured, each listed track is marked
					// unlocked, and the data is pushed to the cloud before Save is called.
					PlayerPrefsObscured.SetString("championship_" + indexCR + "_locked", "false");

					//also unlocks the tracks
					foreach (Championship.Track track in persistentData.championships[indexCR].tracks)
					{
						PlayerPrefsObscured.SetString("track_" + track.index + string.Empty, "true");
						persistentData.tracks[track.index].locked = false;
					}

					persistentData.SaveLocalDataToCloud( -1, -1, indexCR, false);
					PlayerPrefsObscured.Save();
				}
			}
		}

		// The ownership rule is the same as for tracks: unlocked, or testing mode.
		isItemOwned = (!persistentData.championships[indexCR].locked || persistentData.testing == true);

		if (!isItemOwned)
		{
			// A locked paid-only championship in the free version shows the buy icon. Any other
			// locked championship keeps the select icon and shows the locker.
			if (persistentData.championships[indexCR].onlyInPaidVersion && !persistentData.paidVersion)
			{
				nextButton.spriteName = "buyIcon";
			}
			else
			{
				nextButton.spriteName = "SelectSelectOnly";
				lockerSprite.gameObject.SetActive(true);
			}
		}
		else
		{
			nextButton.spriteName = "SelectSelectOnly";
			PlayerPrefsObscured.SetInt("selectedChampionship", persistentData.selectedChampionship);
		}

		paidOnlySprite.SetActive(persistentData.championships[indexCR].onlyInPaidVersion && !persistentData.paidVersion);

		// SelectChampionshipRace reads the indexCR and indexInC fields, so they must already point
		// at this championship and race.
		SelectChampionshipRace();
	}

	void OnSelectChampionshipRaceClick(GameObject sender)
	{
		// A null sender keeps the current indexInC.
		if (sender != null)
		{
			indexInC = sender.GetComponent<TrackIndex>().indexInChampionship;
		}

		SelectChampionshipRace();
	}

	void SelectChampionshipRace()
	{
		persistentData.selectedTrackInChampionship = indexInC;
		// Maps the race position within the championship to a global track index. That index is
		// then used for the labels and for selectedTrack.
		indexT = persistentData.championships[indexCR].tracks[indexInC].index;

		selectionNameLabel.text = persistentData.tracks[indexT].name;

		if(selectionNameLabelChampionship != null)
		{
			// Three lines, in order: the gold, silver and bronze point thresholds.
			selectionNameLabelChampionship.text = persistentData.championships[indexCR].tracks[indexInC].minimumPointsForGold + " pts\n";
			selectionNameLabelChampionship.text += persistentData.championships[indexCR].tracks[indexInC].minimumPointsForSilver + " pts\n";
			selectionNameLabelChampionship.text += persistentData.championships[indexCR].tracks[indexInC].minimumPointsForBronze + " pts\n";
		}
		
		if(bestResultLabel != null)
		{
			bestResultLabel.text = "Best Result: " + persistentData.championships[indexCR].tracks[indexInC].maxPoints + " pts";
		}
		
		persistentData.selectedTrack = indexT;
		RenderChampionshipRaces(indexCR);
	}

	/// <summary>
	/// Reloads the selected vehicle if it changed, then reapplies each saved customization whose
	/// cached index differs. A part is skipped while its own selection mode is open, unless goBack
	/// is true. Paid-only vehicles in the free version skip all customizations.
	/// </summary>
	void LoadLocalVehicleProfile(bool goBack = false)
	{
		if (indexC != persistentData.selectedVehicle)
		{
			// previousIndexC keeps the car that was being browsed, so it can be bought after
			// switching away.
			if (mode != MenuMode.carSelection || goBack)
			{
				//Saves previous index in case of user select another car and then decides to buy it
				previousIndexC = indexC;

				indexC = persistentData.selectedVehicle;

				//if user is comming back from buy item, checks the index again
				if (goBack)
				{
					// Finds the position in vehiclesFree that holds indexC, using the member i as
					// the counter. If no match is found, indexCInternal is left unchanged.
					for (i = 0; i < persistentData.vehicles.Length; i++)
					{
						if (persistentData.vehiclesFree[i] == indexC)
						{
							indexCInternal = i;
							persistentData.indexCInternal = indexCInternal;
							break;
						}
					}
				}

				LoadVehicle();
			}
		}

		if (!persistentData.vehicles[indexC].onlyInPaidVersion || persistentData.paidVersion)
		{
			// Body color and vinyl are bounds-checked against the owned lists; rims and tires
			// below are not, so selectedRim and selectedTire must be valid indexes.
			if (persistentData.vehicles[indexC].customizations.selectedBodyColor < persistentData.vehicles[indexC].customizations.ownedBodyColors.Length)
			{
				if (indexBodyColor != persistentData.vehicles[indexC].customizations.ownedBodyColors[persistentData.vehicles[indexC].customizations.selectedBodyColor].indexBodyColor)
				{
					if (mode != MenuMode.bodyColorSelection || goBack)
					{
						indexBodyColor = persistentData.vehicles[indexC].customizations.ownedBodyColors[persistentData.vehicles[indexC].customizations.selectedBodyColor].indexBodyColor;

						// With a vinyl active, the vinyl is reapplied using indexVinyl before the
						// vinyl block below updates it.
						if (!isVilynSelected)
						{
							persistentData.ChangeBodyColor(currentVehicle, indexBodyColor, indexC);
						}
						else
						{
							persistentData.ChangeVinyl(currentVehicle, indexVinyl, indexC);
						}
					}
				}
			}
			if (persistentData.vehicles[indexC].customizations.selectedVinyl < persistentData.vehicles[indexC].customizations.ownedVinyls.Length)
			{
				if (indexVinyl != persistentData.vehicles[indexC].customizations.ownedVinyls[persistentData.vehicles[indexC].customizations.selectedVinyl].indexVinyl)
				{
					if (mode != MenuMode.vinylSelection || goBack)
					{
						indexVinyl = persistentData.vehicles[indexC].customizations.ownedVinyls[persistentData.vehicles[indexC].customizations.selectedVinyl].indexVinyl;

						if (!isBodyColorSelected)
						{
							persistentData.ChangeVinyl(currentVehicle, indexVinyl, indexC);
						}
						else
						{
							persistentData.ChangeBodyColor(currentVehicle, indexBodyColor, indexC);
						}
					}
				}
			}

			if (indexRim != persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].indexRim)
			{
				if (mode != MenuMode.rimSelection || goBack)
				{
					indexRim = persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].indexRim;
					UpdateRimStatus(indexRim, true);
					persistentData.ChangeRims(currentVehicle, indexRim, indexC, true);
				}
			}

			// indexColors is a comma-separated list, indexed by selectedRimColor. Example: "3,5,7"
			// with selectedRimColor 1 gives 5. int.Parse throws on a non-numeric entry.
			string[] indexColor = persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].indexColors.Split(',');
			if (indexRimColor != int.Parse(indexColor[persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].selectedRimColor]))
			{
				if (mode != MenuMode.rimColorSelection || goBack)
				{
					indexRimColor = int.Parse(indexColor[persistentData.vehicles[indexC].customizations.ownedRims[persistentData.vehicles[indexC].customizations.selectedRim].selectedRimColor]);
					UpdateRimColorStatus(indexRimColor, true);
					persistentData.ChangeRimsColor(indexRimColor);
				}
			}


			if (indexTire != persistentData.vehicles[indexC].customizations.ownedTires[persistentData.vehicles[indexC].customizations.selectedTire].indexTire)
			{
				if (mode != MenuMode.tireSelection || goBack)
				{
					indexTire = persistentData.vehicles[indexC].customizations.ownedTires[persistentData.vehicles[indexC].customizations.selectedTire].indexTire;
					UpdateTiresStatus(indexTire, true);
					persistentData.ChangeTiresCustomization(indexTire, indexC);
				}
			}

			// Each performance part is reapplied when its index changed or when none are owned.
			// With none owned, −1 is passed. The parts that affect the engine reset curveFactor to
			// 1.
			if (indexPerfEngine != persistentData.vehicles[indexC].customizations.selectedEnginePerf || persistentData.vehicles[indexC].customizations.ownedEnginePerformances.Length == 0)
			{
				if (mode != MenuMode.engineSelection || goBack)
				{
					indexPerfEngine = persistentData.vehicles[indexC].customizations.selectedEnginePerf;

					if (persistentData.vehicles[indexC].customizations.ownedEnginePerformances.Length == 0)
					{
						indexPerfEngine = -1;
					}

					persistentData.ChangeEnginePerformance(currentVehicle, indexPerfEngine, indexC);
					curveFactor = 1f;
				}
			}

			if (indexPerfTurbo != persistentData.vehicles[indexC].customizations.selectedTurboPerf || persistentData.vehicles[indexC].customizations.ownedTurboPerformances.Length == 0)
			{
				if (mode != MenuMode.turboSelection || goBack)
				{
					indexPerfTurbo = persistentData.vehicles[indexC].customizations.selectedTurboPerf;

					if (persistentData.vehicles[indexC].customizations.ownedTurboPerformances.Length == 0)
					{
						indexPerfTurbo = -1;
					}

					persistentData.ChangeTurboPerformance(currentVehicle, indexPerfTurbo, indexC);
					curveFactor = 1f;
				}
			}

			if (indexPerfFirmware != persistentData.vehicles[indexC].customizations.selectedFirmwarePerf || persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances.Length == 0)
			{
				if (mode != MenuMode.firmwareSelection || goBack)
				{
					indexPerfFirmware = persistentData.vehicles[indexC].customizations.selectedFirmwarePerf;

					if (persistentData.vehicles[indexC].customizations.ownedFirmwarePerformances.Length == 0)
					{
						indexPerfFirmware = -1;
					}

					persistentData.ChangeFirmwarePerformance(currentVehicle, indexPerfFirmware, indexC);
					curveFactor = 1f;
				}
			}

			if (indexPerfAirIntake != persistentData.vehicles[indexC].customizations.selectedAirIntakePerf || persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances.Length == 0)
			{
				if (mode != MenuMode.airIntakeSelection || goBack)
				{
					indexPerfAirIntake = persistentData.vehicles[indexC].customizations.selectedAirIntakePerf;

					if (persistentData.vehicles[indexC].customizations.ownedAirIntakePerformances.Length == 0)
					{
						indexPerfAirIntake = -1;
					}

					persistentData.ChangeAirIntakePerformance(currentVehicle, indexPerfAirIntake, indexC);
					curveFactor = 1f;
				}
			}

			if (indexPerfExhaust != persistentData.vehicles[indexC].customizations.selectedExhaustPerf || persistentData.vehicles[indexC].customizations.ownedExhaustPerformances.Length == 0)
			{
				if (mode != MenuMode.exhaustSelection || goBack)
				{
					indexPerfExhaust = persistentData.vehicles[indexC].customizations.selectedExhaustPerf;

					if (persistentData.vehicles[indexC].customizations.ownedExhaustPerformances.Length == 0)
					{
						indexPerfExhaust = -1;
					}

					persistentData.ChangeExhaustPerformance(currentVehicle, indexPerfExhaust, indexC);
					curveFactor = 1f;
				}
			}

			if (indexPerfWeightRed != persistentData.vehicles[indexC].customizations.selectedWeightRedPerf || persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances.Length == 0)
			{
				if (mode != MenuMode.weightRedSelection || goBack)
				{
					indexPerfWeightRed = persistentData.vehicles[indexC].customizations.selectedWeightRedPerf;

					if (persistentData.vehicles[indexC].customizations.ownedWeightRedPerformances.Length == 0)
					{
						indexPerfWeightRed = -1;
					}

					persistentData.ChangeWeightRedPerformance(currentVehicle, indexPerfWeightRed, indexC);
					curveFactor = 1f;
				}
			}

			// Suspension height and shift time follow the same pattern but leave curveFactor
			// untouched.
			if (indexPerfSuspHeight != persistentData.vehicles[indexC].customizations.selectedSuspHeightPerf || persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances.Length == 0)
			{
				if (mode != MenuMode.suspHeightSelection || goBack)
				{
					indexPerfSuspHeight = persistentData.vehicles[indexC].customizations.selectedSuspHeightPerf;

					if (persistentData.vehicles[indexC].customizations.ownedSuspHeightPerformances.Length == 0)
					{
						indexPerfSuspHeight = -1;
					}

					persistentData.ChangeSuspHeightPerformance(currentVehicle, indexPerfSuspHeight, indexC);
				}
			}

			if (indexPerfShiftTime != persistentData.vehicles[indexC].customizations.selectedShiftTimePerf || persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances.Length == 0)
			{
				if (mode != MenuMode.shiftTimeSelection || goBack)
				{
					indexPerfShiftTime = persistentData.vehicles[indexC].customizations.selectedShiftTimePerf;

					if (persistentData.vehicles[indexC].customizations.ownedShiftTimePerformances.Length == 0)
					{
						indexPerfShiftTime = -1;
					}

					persistentData.ChangeShiftTimePerformance(currentVehicle, indexPerfShiftTime, indexC);
				}
			}
		}
	}
}
