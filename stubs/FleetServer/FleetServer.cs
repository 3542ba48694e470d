// Stand-in for the fleet platform's HTTP API and for the terminals that it commands: it keeps
// users, construction orders, devices and their last reports from a JSON data file, takes
// registrations and photos in memory, and plays the terminal's part for the roof lamp.
// The app reaches it through http_proxy, so the platform's host names land here unchanged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class FleetServer
{
    private static readonly string[] s_Photos = { "PreInstallPic", "InstalledPic", "FullPic", "WeightSensorPic", "FrontDoorPic" };
    private static readonly string[] s_Signals = { "ACC", "Speed", "Breaking", "LeftTurn", "RightTurn", "DistanceLight", "LowLight", "CutOffOilPower", "Anode", "Cathode" };

    // Usage: FleetServer --urls http://127.0.0.1:PORT --data FILE
    public static void Main(string[] args)
    {
        WebApplication app = Create(args);
        app.Start();
        Console.WriteLine("fleet server on " + string.Join(", ", app.Urls));
        app.WaitForShutdown();
    }

    public static WebApplication Create(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        WebApplication app = builder.Build();
        JsonObject data = JsonNode.Parse(File.ReadAllText(app.Configuration["data"])).AsObject();
        JsonArray orders = data["Orders"].AsArray();
        JsonArray devices = data["Devices"].AsArray();
        JsonArray users = data["Users"].AsArray();
        List<JsonObject> registrations = new List<JsonObject>();
        Dictionary<string, byte[]> photos = new Dictionary<string, byte[]>();
        object gate = new object();

        Func<string, JsonObject> device = no => devices.Select(d => d.AsObject()).FirstOrDefault(d => (string)d["DeviceNo"] == no);
        Func<string, JsonObject> registration = no => registrations.FirstOrDefault(r => (string)r["DeviceNo"] == no);

        app.MapGet("api/Login", (HttpRequest request) =>
        {
            JsonObject user = users.Select(u => u.AsObject()).FirstOrDefault(u => (string)u["UserName"] == request.Query["username"] && (string)u["UserPwd"] == request.Query["userpwd"]);
            if (user == null)
                return Refuse("用户名或密码错误");
            return Answer(new JsonObject { ["IsSuccess"] = true, ["ReturnValue"] = new JsonObject { ["Id"] = user["Id"].DeepClone(), ["UserName"] = user["UserName"].DeepClone() } });
        });

        // One registration by deviceNo; a page of registrations by number or by orderID; else a
        // page of the orders.
        app.MapGet("api/Construction", (HttpRequest request) =>
        {
            lock (gate)
            {
                string deviceNo = request.Query["deviceNo"];
                if (deviceNo != null)
                {
                    JsonObject found = registration(deviceNo);
                    return found == null ? Refuse("设备未登记: " + deviceNo) : Answer(new JsonObject { ["IsSuccess"] = true, ["ReturnValue"] = found.DeepClone() });
                }
                int pageIndex = int.Parse(request.Query["pageIndex"].FirstOrDefault() ?? "1");
                int pageSize = int.Parse(request.Query["pageSize"].FirstOrDefault() ?? "10");
                string number = request.Query["number"];
                string orderID = request.Query["orderID"];
                if (number != null || orderID != null)
                {
                    JsonObject order = orders.Select(o => o.AsObject()).FirstOrDefault(o => o["OrderID"].ToString() == orderID);
                    IEnumerable<JsonObject> found = registrations.Where(r => number != null ? ((string)r["DeviceNo"]).Contains(number) : order != null && (int)r["ConstructionId"] == (int)order["Id"]);
                    JsonArray vehicles = new JsonArray(found.Select(r => (JsonNode)new JsonObject { ["DeviceNo"] = r["DeviceNo"].DeepClone(), ["VehicleNo"] = r["VehicleNo"].DeepClone() }).ToArray());
                    return Answer(new JsonObject { ["IsSuccess"] = true, ["ReturnValue"] = Page(vehicles, pageIndex, pageSize) });
                }
                JsonArray list = new JsonArray();
                int ready = 0;
                foreach (JsonObject order in orders.Select(o => o.AsObject()))
                {
                    int installed = registrations.Count(r => (int)r["ConstructionId"] == (int)order["Id"]);
                    if (installed >= (int)order["TotalCount"])
                        ready++;
                    JsonObject item = (JsonObject)order.DeepClone();
                    item["InstalledCount"] = installed;
                    item["DeviceInstallCount"] = (int)order["TotalCount"];
                    item["DeviceInstalledCount"] = installed;
                    list.Add(item);
                }
                JsonObject page = Page(list, pageIndex, pageSize);
                page["ReadyCount"] = ready;
                return Answer(new JsonObject { ["IsSuccess"] = true, ["ReturnValue"] = page });
            }
        });

        // Registers a device, or with the PUT override updates the registration of that Id.
        app.MapPost("api/Construction", async (HttpRequest request) =>
        {
            IFormCollection form = await request.ReadFormAsync();
            lock (gate)
            {
                string deviceNo = form["DeviceNo"];
                if (string.IsNullOrEmpty(deviceNo))
                    return Refuse("设备号不能为空");
                JsonObject reg;
                string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                if (request.Headers["X-HTTP-Method-Override"] == "PUT")
                {
                    reg = registrations.FirstOrDefault(r => r["Id"].ToString() == form["Id"]);
                    if (reg == null)
                        return Refuse("登记不存在: " + form["Id"]);
                }
                else
                {
                    if (registration(deviceNo) != null)
                        return Refuse("设备已登记: " + deviceNo);
                    reg = new JsonObject { ["Id"] = registrations.Count + 1, ["CreateTime"] = now };
                    foreach (string name in s_Photos)
                        reg[name] = string.Empty;
                    registrations.Add(reg);
                }
                int id = (int)reg["Id"];
                reg["ConstructionId"] = int.Parse(form["ConstructionId"]);
                reg["CompanyId"] = int.TryParse(form["CompanyId"], out int companyId) ? companyId : -1;
                reg["UpdateUserID"] = int.TryParse(request.Headers["UserId"], out int userId) ? userId : 0;
                reg["UpdateTime"] = now;
                foreach (string name in new[] { "DeviceNo", "VehicleNo", "DriverPhoneNum", "CompanyName" })
                    reg[name] = form[name].ToString();
                foreach (string name in s_Signals)
                    reg[name] = bool.TryParse(form[name], out bool on) && on;
                foreach (string name in s_Photos)
                {
                    if (string.IsNullOrEmpty(form[name]))
                        continue;
                    string file = id + name + ".jpg";
                    photos[file] = Convert.FromBase64String(form[name]);
                    reg[name] = file;
                }
                return Answer(new JsonObject { ["IsSuccess"] = true, ["Msg"] = "登记成功", ["ReturnValue"] = new JsonObject { ["Id"] = id } });
            }
        });

        app.MapGet("VehiclePhoto/{name}", (string name) =>
        {
            lock (gate)
                return photos.TryGetValue(name, out byte[] bytes) ? Results.Bytes(bytes, "image/jpeg") : Results.NotFound();
        });

        app.MapPost("api/Location/GetCurPosByPhoneNum", async (HttpRequest request) =>
        {
            JsonNode body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
            lock (gate)
            {
                string deviceNo = (string)body["DeviceNum"];
                JsonObject found = device(deviceNo);
                if (found == null)
                    return Refuse("设备不存在: " + deviceNo);
                JsonObject report = (JsonObject)found["Report"].DeepClone();
                report["PhoneNum"] = deviceNo;
                report["VehicleNo"] = found["VehicleNo"].DeepClone();
                return Answer(new JsonObject { ["IsSuccess"] = true, ["DataList"] = new JsonArray(report) });
            }
        });

        app.MapGet("api/DeviceAndVehicle", (HttpRequest request) =>
        {
            lock (gate)
            {
                string deviceNo = request.Query["deviceNo"];
                JsonObject found = device(deviceNo);
                if (found == null)
                    return Refuse("设备不存在: " + deviceNo);
                return Answer(new JsonObject
                {
                    ["IsSuccess"] = true,
                    ["ReturnValue"] = new JsonObject
                    {
                        ["DeviceNo"] = deviceNo,
                        ["DevId"] = found["DevId"].DeepClone(),
                        ["Vehicle"] = new JsonObject { ["DepartmentId"] = found["DepartmentId"].DeepClone(), ["DepartmentName"] = found["DepartmentName"].DeepClone() }
                    }
                });
            }
        });

        // Body: COMMAND|||typename|||{json}. The terminal takes parameter 160 as its roof lamp.
        app.MapPost("api/device/DistributeBatch", async (HttpRequest request) =>
        {
            string[] parts = (await new StreamReader(request.Body).ReadToEndAsync()).Split("|||");
            JsonNode command;
            try
            {
                command = JsonNode.Parse(parts[parts.Length - 1]);
            }
            catch (Exception)
            {
                command = null;
            }
            lock (gate)
            {
                JsonObject found = command == null ? null : device((string)command["PhoneNum"]);
                if (found == null)
                    return Answer(new JsonObject { ["RetCode"] = 1, ["RetMsg"] = "设备不存在" });
                foreach (JsonNode item in command["LtItems"]?.AsArray() ?? new JsonArray())
                {
                    if (item["ParamId"].ToString() == "160")
                        SetLamp(found["Report"]["Attach"][0]["AttachObject"].AsObject(), item["Value"].ToString());
                }
                return Answer(new JsonObject { ["RetCode"] = 0, ["RetMsg"] = "指令已下发: " + parts[0] });
            }
        });
        return app;
    }

    // 0c02 red, 0a02 yellow, 0902 green; 0802 turns the lamp off, reported as LeightOn.
    private static void SetLamp(JsonObject lamp, string value)
    {
        lamp["LeightOn"] = value == "0802";
        lamp["LeightRedOn"] = value == "0c02";
        lamp["LeightYelloOn"] = value == "0a02";
        lamp["LeightGreenOn"] = value == "0902";
    }

    private static JsonObject Page(JsonArray list, int pageIndex, int pageSize)
    {
        return new JsonObject
        {
            ["PageIndex"] = pageIndex,
            ["PageSize"] = pageSize,
            ["TotalCount"] = list.Count,
            ["TotalPages"] = (list.Count + pageSize - 1) / pageSize,
            ["DataList"] = new JsonArray(list.Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(o => o.DeepClone()).ToArray())
        };
    }

    private static IResult Refuse(string msg)
    {
        return Answer(new JsonObject { ["IsSuccess"] = false, ["Msg"] = msg });
    }

    private static IResult Answer(JsonObject json)
    {
        return Results.Text(json.ToJsonString(), "application/json; charset=utf-8");
    }
}
