// Stand-in for Google's Maps JavaScript API (google.maps), served by stubs/GoogleMaps: only what
// StoreLocator.ascx calls. The map is a blank area; markers are drawn where their positions fall.
(function () {
    var event = {
        addListener: function (target, name, handler) {
            target.listeners = target.listeners || {};
            (target.listeners[name] = target.listeners[name] || []).push(handler);
        },
        trigger: function (target, name) {
            ((target.listeners || {})[name] || []).forEach(function (handler) { handler.call(target); });
        }
    };

    function LatLng(lat, lng) { this.latitude = +lat; this.longitude = +lng; }
    LatLng.prototype.lat = function () { return this.latitude; };
    LatLng.prototype.lng = function () { return this.longitude; };

    function LatLngBounds(southWest, northEast) { this.southWest = southWest; this.northEast = northEast; }
    LatLngBounds.prototype.getSouthWest = function () { return this.southWest; };
    LatLngBounds.prototype.getNorthEast = function () { return this.northEast; };

    function Map(element, options) {
        this.element = element;
        this.zoom = options.zoom;
        this.center = options.center;
        this.markers = [];
        element.style.position = 'relative';
        element.style.overflow = 'hidden';
        element.style.background = '#e5e3df';
        this.idle();
    }
    Map.prototype.idle = function () {
        var map = this;
        setTimeout(function () { event.trigger(map, 'idle'); }, 0);
    };
    Map.prototype.setCenter = function (center) {
        this.center = center;
        this.markers.forEach(function (marker) { marker.place(); });
        this.idle();
    };
    // As on Google's maps: 256 pixels span the world at zoom 0, and each zoom level doubles that.
    Map.prototype.getBounds = function () {
        var degreesPerPixel = 360 / (256 * Math.pow(2, this.zoom));
        var halfWidth = Math.min(180, (this.element.clientWidth || 640) / 2 * degreesPerPixel);
        var halfHeight = Math.min(90, (this.element.clientHeight || 480) / 2 * degreesPerPixel);
        var lat = this.center.lat(), lng = this.center.lng();
        return new LatLngBounds(new LatLng(Math.max(-90, lat - halfHeight), lng - halfWidth),
                                new LatLng(Math.min(90, lat + halfHeight), lng + halfWidth));
    };
    Map.prototype.point = function (position) {
        var bounds = this.getBounds(), sw = bounds.getSouthWest(), ne = bounds.getNorthEast();
        return {
            left: (position.lng() - sw.lng()) / (ne.lng() - sw.lng()) * 100 + '%',
            top: (ne.lat() - position.lat()) / (ne.lat() - sw.lat()) * 100 + '%'
        };
    };

    function Marker(options) {
        var marker = this;
        this.position = options.position;
        this.element = document.createElement('img');
        this.element.src = options.icon || '';
        this.element.title = options.title || '';
        this.element.style.cssText = 'position:absolute;width:32px;height:32px;cursor:pointer;border-radius:50%;' +
            'background:rgba(200,30,30,.7);transform:translate(-50%,-50%)';
        this.element.addEventListener('click', function () { event.trigger(marker, 'click'); });
        this.setMap(options.map);
    }
    Marker.prototype.setMap = function (map) {
        if (this.map) {
            this.map.markers.splice(this.map.markers.indexOf(this), 1);
            this.element.remove();
        }
        this.map = map;
        if (map) {
            map.markers.push(this);
            map.element.appendChild(this.element);
            this.place();
        }
    };
    Marker.prototype.place = function () {
        var point = this.map.point(this.position);
        this.element.style.left = point.left;
        this.element.style.top = point.top;
    };

    function InfoWindow() {
        this.element = document.createElement('div');
        this.element.style.cssText = 'position:absolute;background:#fff;border:1px solid #999;padding:6px;max-width:260px;' +
            'transform:translate(-50%,calc(-100% - 20px));z-index:1';
    }
    InfoWindow.prototype.setContent = function (html) { this.element.innerHTML = html; };
    InfoWindow.prototype.open = function (map, marker) {
        var point = map.point(marker.position);
        this.element.style.left = point.left;
        this.element.style.top = point.top;
        map.element.appendChild(this.element);
    };

    window.google = {
        maps: { Map: Map, LatLng: LatLng, LatLngBounds: LatLngBounds, Marker: Marker, InfoWindow: InfoWindow, event: event }
    };
})();
