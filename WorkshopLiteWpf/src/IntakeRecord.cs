/*
 * Plain data holders for an intake record: IntakeRecord holds the per-record fields and owns an
 * IntakeDetails, which may hold an IntakeProfile with company data and default fees. The Copy
 * methods let a caller take an independent copy before editing.
 */
using System;

[Serializable]
public class IntakeProfile {
    public string Company = "";
    public string RegistrationCode = "";
    public string VatNumber = "";
    public string Address = "";
    public string Phone = "";
    public string Email = "";
    public string Website = "";
    public decimal DiagnosisFee = 5M;
    public decimal AssemblyFee = 15M;
    public int StorageMonths = 4;
    public IntakeProfile Copy() { return (IntakeProfile)MemberwiseClone(); }
}
[Serializable]
public class IntakeDetails {
    public string Email = "";
    public string EquipmentType = "";
    public string Accessories = "";
    public string Damage = "";
    public string DueDate = "";
    public bool PayLater = false;
    public IntakeProfile Profile = null;
    /// <summary>
    /// MemberwiseClone alone would share the Profile object with the original, so the profile is
    /// cloned as well; strings are immutable and need no cloning.
    /// </summary>
    public IntakeDetails Copy() { IntakeDetails copy=(IntakeDetails)MemberwiseClone(); copy.Profile=Profile==null?null:Profile.Copy(); return copy; }
}
public class IntakeRecord {
    public string Number;
    public string Date;
    public string Client;
    public string Company;
    public string Phone;
    public string Equipment;
    public string Serial;
    public string Fault;
    public string Registration;
    public string Mileage;
    public bool Vehicle;
    public IntakeDetails Details = new IntakeDetails();
}
