public class ItemServices
{
}
