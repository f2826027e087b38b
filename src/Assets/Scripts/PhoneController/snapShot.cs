/*
 * Holds one vehicle state sample (position, rotation, velocity, angular velocity and movement
 * values) as plain float, long and int fields that Unity can serialize. The Vector3 and Quaternion
 * overloads read and write those fields in groups. SerializedJSON turns the fields into a table of
 * invariant-culture strings, and DeserializedJSON parses a JSON string back into the same fields
 * using the same keys. Both sides must agree on key names and on string-encoded values.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;


[System.Serializable]
public class snapShot{
    

    // Position and Rotation
    public float px = 0f;
    public float py = 0f;
    public float pz = 0f;
    public float qx = 0f;
    public float qy = 0f;
    public float qz = 0f;
    public float qw = 0f;
    // Velocity and Angular Velocity
    public float vx = 0f;
    public float vy = 0f;
    public float vz = 0f;
    public float vax = 0f;
    public float vay = 0f;
    public float vaz = 0f;
    // Movement info
    public float motorSpeed = 0f;
    public float carSpeed = 0f;
    public float slideSpeed = 0f;
    public float steer = 0f;
    public long score = 0;
    public int gear = 0;


    /// <summary>
    /// Reused by every SerializedJSON call, so a table returned earlier is cleared and refilled by
    /// the next call rather than kept as a separate copy.
    /// </summary>
    Hashtable json = new Hashtable();

    public snapShot(){
    }

    // Get and Set for pos and rot Using Vector3 and Quaternion
    public Vector3 pos(){
        return new Vector3(px, py, pz);
    }
    
    /// <summary>
    /// The components are used exactly as stored and are not normalized, so the rotation is only as
    /// valid as the values last written.
    /// </summary>
    public Quaternion rot(){
        return new Quaternion(qx, qy, qz, qw);
    }

    public Vector3 vel(){
        return new Vector3(vx, vy, vz);
    }

    public Vector3 avel(){
        return new Vector3(vax, vay, vaz);
    }

    public void pos(Vector3 v3pos){
        px = v3pos.x;
        py = v3pos.y;
        pz = v3pos.z;
    }
    
    public void rot(Quaternion quat){
        qx = quat.x;
        qy = quat.y;
        qz = quat.z;
        qw = quat.w;
    }

    public void vel(Vector3 v3vel){
        vx = v3vel.x;
        vy = v3vel.y;
        vz = v3vel.z;
    }

    public void avel(Vector3 v3avel){
        vax = v3avel.x;
        vay = v3avel.y;
        vaz = v3avel.z;
    }

    // Sets the snapshot variables to a Hashable Type,
    // This can be used for custom JSON Serialization
    public Hashtable SerializedJSON(){

        // Hashtable.Add throws on a key that already exists, so without this Clear a second call
        // would fail on "px".
        json.Clear();

        // Every value is stored as a string formatted with the invariant culture, so the decimal
        // separator is always '.', whatever the device locale. DeserializedJSON reads these
        // strings back with the same culture.
        json.Add("px", px.ToString(CultureInfo.InvariantCulture));
        json.Add("py", py.ToString(CultureInfo.InvariantCulture));
        json.Add("pz", pz.ToString(CultureInfo.InvariantCulture));

        json.Add("qx", qx.ToString(CultureInfo.InvariantCulture));
        json.Add("qy", qy.ToString(CultureInfo.InvariantCulture));
        json.Add("qz", qz.ToString(CultureInfo.InvariantCulture));
        json.Add("qw", qw.ToString(CultureInfo.InvariantCulture));

        json.Add("vx", vx.ToString(CultureInfo.InvariantCulture));
        json.Add("vy", vy.ToString(CultureInfo.InvariantCulture));
        json.Add("vz", vz.ToString(CultureInfo.InvariantCulture));

        json.Add("vax", vax.ToString(CultureInfo.InvariantCulture));
        json.Add("vay", vay.ToString(CultureInfo.InvariantCulture));
        json.Add("vaz", vaz.ToString(CultureInfo.InvariantCulture));

        // These keys are snake_case rather than the field names, and DeserializedJSON must use the
        // same spelling.
        json.Add("motor_speed", motorSpeed.ToString(CultureInfo.InvariantCulture));
        json.Add("car_speed", carSpeed.ToString(CultureInfo.InvariantCulture));
        json.Add("slide_speed", slideSpeed.ToString(CultureInfo.InvariantCulture));
        json.Add("steer", steer.ToString(CultureInfo.InvariantCulture));
        json.Add("score", score.ToString());
        json.Add("gear", gear.ToString());
        // Time.time is in seconds, so it is scaled to milliseconds with two decimals; for example
        // 12.5 s becomes "12500.00".
        json.Add("timestamp", string.Format(CultureInfo.InvariantCulture, "{0:F2}", (float)(Time.time * 1000d)));

        return json;

    }

    // Reads custom JSON into the snapshot variables
    public Hashtable DeserializedJSON(string jsonString){

        try {

            Hashtable JSON = MiniJsonExtensions.hashtableFromJson(jsonString);
            // Each TryParse writes straight into its field. A missing key or a non-string value
            // gives null from "as string", and failed text also fails the parse; in both cases
            // TryParse stores 0. For example, input {"px":"1.5"} sets px to 1.5 and resets every
            // other field to 0.
            float.TryParse(JSON["px"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out px);
            float.TryParse(JSON["py"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out py);
            float.TryParse(JSON["pz"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out pz);
            float.TryParse(JSON["qx"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out qx);
            float.TryParse(JSON["qy"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out qy);
            float.TryParse(JSON["qz"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out qz);
            float.TryParse(JSON["qw"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out qw);
            float.TryParse(JSON["vx"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out vx);
            float.TryParse(JSON["vy"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out vy);
            float.TryParse(JSON["vz"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out vz);
            float.TryParse(JSON["vax"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out vax);
            float.TryParse(JSON["vay"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out vay);
            float.TryParse(JSON["vaz"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out vaz);
            float.TryParse(JSON["motor_speed"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out motorSpeed);
            float.TryParse(JSON["car_speed"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out carSpeed);
            float.TryParse(JSON["slide_speed"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out slideSpeed);
            float.TryParse(JSON["steer"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out steer);
            // These use the default integer style, so text such as "3.0" fails to parse and the
            // field becomes 0.
            long.TryParse(JSON["score"] as string, out score);
            int.TryParse(JSON["gear"] as string, out gear);
            double gametime = 0;
            double.TryParse(JSON["timestamp"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out gametime);
            // The whole parsed table is returned, including keys such as timestamp that are not
            // copied into fields.
            return JSON;

        } catch (System.Exception ex) {

            // Fields assigned before the exception keep their new values. Only the return value
            // signals the failure.
            Debug.Log(ex.Message);

            return null;
        }
    }

}
