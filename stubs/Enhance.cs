// Stand-in for the Enhance ads/analytics SDK: prints each call to the console and sends nothing.
using System;

public static class Enhance
{
    public static void LogEvent(string eventType) => Console.WriteLine($"[Enhance] LogEvent: {eventType}");

    public static void ServiceTermsOptIn(string[] requestedServices) =>
        Console.WriteLine($"[Enhance] ServiceTermsOptIn: {string.Join(", ", requestedServices)}");
}
