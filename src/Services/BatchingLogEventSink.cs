/*
 * Collects Serilog events as JSON-ready records tagged with device details and the app version. It
 * posts them in batches to Logs/app-logs. The records sit in a shared list that two paths drain:
 * Emit flushes once the count reaches the batch size, and a repeating timer flushes on every
 * interval whatever the count. Each access to the list happens under a lock on the list itself. If
 * a post fails, the batch goes back into the list for a later flush.
 */
using APP_FENROTIA_SignalR.Interfaces.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Devices;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace APP_FENROTIA_SignalR.Services;

public class BatchingLogEventSink : ILogEventSink
{
    private readonly HttpClient _httpClient;
    private readonly IStorageService _storageService;
    /// <summary>
    /// This list is shared by Emit, FlushAsync and the timer thread, and it also serves as the lock
    /// object guarding itself.
    /// </summary>
    private readonly List<object> _buffer;
    private readonly int _batchSize;
    private readonly System.Timers.Timer _timer;
    private readonly TimeSpan _flushInterval;

    public BatchingLogEventSink(IServiceProvider serviceProvider,
                       int batchSize = 10,
                       int flushIntervalSeconds = 60)
    {
        // The HTTP client and storage are resolved from the container here, and the timer starts
        // at once; with the defaults a flush happens after 10 entries or every 60 seconds,
        // whichever comes first.
        var httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
        _httpClient = httpClientFactory.CreateClient(Constants.PublicHttpClient);
        _storageService = serviceProvider.GetRequiredService<IStorageService>();
        _buffer = new List<object>();
        _batchSize = batchSize;
        _flushInterval = TimeSpan.FromSeconds(flushIntervalSeconds);
        _timer = new System.Timers.Timer(_flushInterval.TotalMilliseconds);
        _timer.Elapsed += OnTimerElapsed;
        // With AutoReset true the timer fires on every interval rather than just once.
        _timer.AutoReset = true;
        _timer.Start();
    }

    public async void Emit(LogEvent logEvent)
    {
        try
        {
            var message = logEvent.RenderMessage();
            var exception = logEvent.Exception;
            var deviceModel = DeviceInfo.Model?.ToString() ?? "Unknown";
            var properties = new Dictionary<string, string>
            {
                { "Manufacturier", DeviceInfo.Manufacturer },
                { "OS", $"{DeviceInfo.Platform} {DeviceInfo.VersionString}" },
                { "device", deviceModel },
                { "VersionCode", _storageService.GetPreference("SemVer", "1.0.0") }
            };
            var entry = new
            {
                timeStamp = logEvent.Timestamp.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                level = logEvent.Level.ToString(),
                message = message,
                exception = exception?.ToString(),
                properties = properties
            };
            // isBatchFull is computed inside the lock; a full batch is sent outside it.
            bool isBatchFull;
            lock (_buffer)
            {
                _buffer.Add(entry);
                // Using >= means a list that has grown past the size still triggers a flush, e.g.
                // a requeued batch of 10 plus one new event makes 11 and flushes.
                isBatchFull = _buffer.Count >= _batchSize;
            }
            if (isBatchFull)
                await FlushAsync();
        }
        catch (Exception ex)
        {
        }
    }

    private async Task FlushAsync()
    {
        List<object> batch;
        lock (_buffer)
        {
            // Returning early on an empty list means idle timer ticks send no request.
            if (_buffer.Count == 0)
                return;
            // Copying and clearing inside the lock hands these entries to this call alone, so a
            // concurrent flush sees an empty list and returns.
            batch = new List<object>(_buffer);
            _buffer.Clear();
        }
        try
        {
            var content = new StringContent(JsonSerializer.Serialize(batch), Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync("Logs/app-logs", content);
            if (!response.IsSuccessStatusCode)
            {
                lock (_buffer)
                {
                    // A non-success status appends the batch after anything logged meanwhile, so
                    // the next flush sends it again.
                    _buffer.AddRange(batch);
                }
            }
        }
        catch (Exception ex)
        {
            lock (_buffer)
            {
                // Exceptions such as network failures requeue the batch the same way.
                _buffer.AddRange(batch);
            }
        }
    }

    /// <summary>
    /// Runs on a thread-pool thread every flush interval and sends what the buffer holds.
    /// </summary>
    private async void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        try
        {
            await FlushAsync();
        }
        catch (Exception ex)
        {
        }
    }
}
