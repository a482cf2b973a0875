/*
 * Reads sales invoices as JSON from a web API rooted at AppSettings.BaseAddress, using one
 * HttpClient per service instance.
 */
using System.Net.Http.Json;

namespace RENNERIX;

public class SalesService
{
    private readonly HttpClient client;
    public SalesService()
    {
        client = new HttpClient();
        client.BaseAddress = new Uri(AppSettings.BaseAddress);
    }

    public async Task<List<Sales>> GetAllSales()
    {
        return await client.GetFromJsonAsync<List<Sales>>("/api/Sales");
    }
    public async Task<Sales> GetById(int id)
    {
        return await client.GetFromJsonAsync<Sales>($"/api/Sales/{id}");
    }
    public async Task<List<Sales>> GetByDate(DateTime FDate, DateTime TDate)
    {
        // The s format writes each date as yyyy-MM-ddTHH:mm:ss with no time zone, and each date is
        // its own path segment.
        return await client.GetFromJsonAsync<List<Sales>>($"/api/Sales/{FDate:s}/{TDate:s}");
    }
}
