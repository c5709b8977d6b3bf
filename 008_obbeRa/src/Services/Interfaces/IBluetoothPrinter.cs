using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    public interface IBluetoothPrinter
    {
        /// <summary>
        /// Connects, sends instructions and gets the reply over a established bluetooth channel
        /// </summary>
        /// <param name="macAddress">Printer mac address</param>
        /// <param name="labelText">This is the content you want to send as an instruction to the printer</param>
        /// <returns></returns>
        Task Print(string macAddress, string labelText);


        /// <summary>
        /// Takes only the printer address; it has no label content to send.
        /// </summary>
        Task FormFeed(string macAddress);
    }
}
