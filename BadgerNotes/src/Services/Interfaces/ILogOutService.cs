/*
 * Contract with a single asynchronous operation that ends the session.
 */
using System.Threading.Tasks;

namespace BadgerNotes.Services.Interfaces;
public interface ILogOutService
{
    Task EndSession();
}
