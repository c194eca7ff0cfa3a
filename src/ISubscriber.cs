/// <summary>
/// A listener registered with Observer; Call passes it each notice with an int or a string value.
/// </summary>
public interface ISubscriber
{
    void Subscribe(SubscribeType type, int value);
    void Subscribe(SubscribeType type, string value);
}
