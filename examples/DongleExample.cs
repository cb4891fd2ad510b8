using System;
using Cylatra.Authority;

namespace Examples
{
    /// <summary>
    /// Reads the USB key twice and prints the status and what the check found.
    /// </summary>
    public static class DongleExample
    {
        public static void Run()
        {
            DogUSB.OnDogStatusChange = status => Console.WriteLine("status: " + status);
            for (int read = 1; read <= 2; read++)
            {
                DogUSB.Instance.ReadDog(1);
                Console.WriteLine("read " + read + ": DogUser=" + DogUSB.Instance.DogUser + " DoghardId=" + DogUSB.Instance.DoghardId
                    + " NetVerify=" + DogUSB.Instance.NetVerify + " AppId=" + DogUSB.Instance.AppId);
            }
        }
    }
}
