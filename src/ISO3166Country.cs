/// <summary>
/// Holds one country's name, two- and three-letter codes and numeric code; the constructor sets all
/// four, and every setter is private, so no code outside this class can change them.
/// </summary>
public class ISO3166Country{
    #region Constructors
    public ISO3166Country(string name, string alpha2, string alpha3, int numericCode){
        this.Name = name;
        this.Alpha2 = alpha2;
        this.Alpha3 = alpha3;
        this.NumericCode = numericCode;
    }
    #endregion

    #region Props
    public string Name{get;private set;}
    public string Alpha2 {get;private set;}
    public string Alpha3 {get;private set;}
    public int NumericCode {get;private set;}
    #endregion
}
