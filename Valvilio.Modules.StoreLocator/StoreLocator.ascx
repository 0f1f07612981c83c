<%@ Control Language="C#" AutoEventWireup="true" Inherits="Valvilio.Modules.StoreLocator.StoreLocator" %>
<div class="slStoreLocator">
    <div id="slFilter" class="slFilter"></div>
    <div id="slMap" class="slMap" style="width:100%;height:480px"></div>
</div>
<script src="<%# System.Configuration.ConfigurationManager.AppSettings["GoogleMapsScriptUrl"] ?? "https://maps.googleapis.com/maps/api/js" %>?key=<%# HttpUtility.UrlEncode(ApiKey) %>"></script>
<script>
(function () {
    var settings = {
        zoom: <%# Zoom %>,
        latitude: <%# Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) %>,
        longitude: <%# Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) %>,
        geolocation: <%# Geolocation ? "true" : "false" %>,
        locationsUrl: '<%# ResolveUrl("Locations.ashx") %>',
        featuresUrl: '<%# ResolveUrl("Features.ashx") %>'
    };
    var map = new google.maps.Map(document.getElementById('slMap'), {
        zoom: settings.zoom,
        center: new google.maps.LatLng(settings.latitude, settings.longitude)
    });
    var info = new google.maps.InfoWindow();
    var features = [];
    var markers = [];

    function escape(text) {
        return String(text == null ? '' : text).replace(/[&<>"']/g, function (c) { return '&#' + c.charCodeAt(0) + ';'; });
    }

    function checkedFeatures() {
        return features.filter(function (feature) { return document.getElementById('slFeature' + feature.id_).checked; });
    }

    function describe(mark) {
        var store = mark.marker;
        var products = mark.retailers.map(function (retailer) { return escape(retailer.ProductName); }).join(', ');
        return '<div class="slInfo">' +
            (store.Photo ? '<img src="' + escape(store.Photo) + '" alt="" style="max-width:120px"><br>' : '') +
            '<strong>' + escape(store.StoreName) + '</strong><br>' +
            escape(store.FullAddress).replace(/&#60;br&#62;/g, '<br>') + '<br>' +
            (store.Phone ? escape(store.Phone) + '<br>' : '') +
            (store.WebsiteUrl ? '<a href="' + escape(store.WebsiteUrl) + '" target="_blank">' + escape(store.WebsiteUrl) + '</a><br>' : '') +
            (store.Notes ? escape(store.Notes) + '<br>' : '') +
            (products ? 'Products: ' + products : '') + '</div>';
    }

    function showLocations(marks) {
        markers.forEach(function (marker) { marker.setMap(null); });
        markers = marks.map(function (mark) {
            var marker = new google.maps.Marker({
                map: map,
                position: new google.maps.LatLng(mark.marker.Latitude, mark.marker.Longitude),
                icon: mark.marker.IconUrl,
                title: mark.marker.StoreName
            });
            google.maps.event.addListener(marker, 'click', function () {
                info.setContent(describe(mark));
                info.open(map, marker);
            });
            return marker;
        });
    }

    function loadLocations() {
        var bounds = map.getBounds();
        if (!bounds) return;
        var ne = bounds.getNorthEast(), sw = bounds.getSouthWest();
        var query = 'n=' + ne.lat() + '&e=' + ne.lng() + '&s=' + sw.lat() + '&w=' + sw.lng() +
            '&features=' + encodeURIComponent(JSON.stringify(checkedFeatures()));
        fetch(settings.locationsUrl + '?' + query).then(function (r) { return r.json(); }).then(showLocations);
    }

    fetch(settings.featuresUrl).then(function (r) { return r.json(); }).then(function (list) {
        features = list;
        var filter = document.getElementById('slFilter');
        list.forEach(function (feature) {
            var label = document.createElement('label');
            label.innerHTML = '<input type="checkbox" id="slFeature' + feature.id_ + '"> ' + escape(feature.name_) + ' ';
            label.firstChild.addEventListener('change', loadLocations);
            filter.appendChild(label);
        });
    });

    google.maps.event.addListener(map, 'idle', loadLocations);

    if (settings.geolocation && navigator.geolocation) {
        navigator.geolocation.getCurrentPosition(function (position) {
            map.setCenter(new google.maps.LatLng(position.coords.latitude, position.coords.longitude));
        });
    }
})();
</script>
