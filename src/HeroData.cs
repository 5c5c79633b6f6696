/// <summary>
/// startSeat keeps where the hero began, while seat tracks the current booth.
/// </summary>
public class HeroData
{
	public enum State
	{
		HYBERNATED, //not jet active, user can't touch
		SITTING, // in a booth either in bubble waiting state or eating
		WALKING, // between booths
		SPRAYING,
		STANDING, // just standing 
        FAILED, // waiting and no one came
		WON, //leaving behing a candy bar
        HIT_BY_BEAM
	}
	
	public HeroData.State   state;
	public Seat             startSeat;
	public Seat             seat;
	public Patron           patron; //the patron this hero is brining
	public bool             eatingAnimTriggered;
}
