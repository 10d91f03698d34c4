namespace DralaNor.Models
{
    /// <summary>
    /// Marks a request or response class of the API.
    /// </summary>
    public interface IReturnVoid { }

    /// <summary>
    /// Marks a request whose answer is a T.
    /// </summary>
    public interface IReturn<T> { }
}
