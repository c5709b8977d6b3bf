/*
 * Models a mock API response holding only a success flag, which the parameterless constructor sets
 * to true.
 */
namespace solneRen.Mobile.LCMeterService.Mock
{
    class ApiResponse
    {
        public ApiResponse() { Success = true; }

        public ApiResponse(bool success) { Success = success; }

        public bool Success { get; set; }
    }
}
